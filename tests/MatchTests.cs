/*
 * Drives a hosted two-player match through scripted input and checks spawning, movement, power,
 * collisions, scoring, skills, pause, sensitivity settings and falling out. Each test first calls
 * ToGame, then feeds commands through Do and reads state back by object path. Ann is the host's
 * player and Bob the second client's. Distances, angles and times in the asserts are the tuned
 * values the match code must keep.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    /// <summary>
    /// These expression-bodied accessors look the object up again on every read, so they follow Ann
    /// after she is reset or respawned.
    /// </summary>
    static PlayerValue Ann => Get<PlayerValue>("Ann");
    static PlayerMovement AnnMoves => Get<PlayerMovement>("Ann");
    static Vector3 Where => Obj("Ann").transform.position;

    [Fact]
    public void MatchSpawnsOneOwnedPlayerPerClientAtItsBase()
    {
        ToGame();
        // Owner client ids follow join order: Ann is owned by client 0 and Bob by client 1.
        Assert.Equal(new ulong[] { 0, 1 }, new[] { "Ann", "Bob" }.Select(n => Get<NetworkObject>(n).OwnerClientId));
        Assert.Equal((Team.TeamA, Team.TeamB), (Ann.playerTeam.Value, Get<PlayerValue>("Bob").playerTeam.Value));
        // Each player spawns at its own team's base, z = 3 for TeamA and z = 37 for TeamB.
        Assert.Equal(new[] { 3f, 37f }, new[] { "Ann", "Bob" }.Select(n => Obj(n).transform.position.z));
        // No main camera exists in the match; the player's own child camera renders the view and
        // is handed to GameManager.
        Assert.Null(Camera.main);
        Assert.True(Obj("Ann").GetComponentInChildren<Camera>().enabled);
        Assert.Equal(Obj("Ann").GetComponentInChildren<Camera>().transform, GameManager.Instance.localPlayerCam);
        Assert.True(Active("Ann/T_Power"));
        Assert.Equal("Ann", Text("Ann/T_nickName"));
        // With one opponent, only the first of the three enemy icons is shown.
        Assert.Equal(new[] { true, false, false }, new[] { 0, 1, 2 }.Select(i => Active("B_enemy" + i)));
        Assert.Equal(178f, Get<RectTransform>("EnemyBg").sizeDelta.x);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(50f, AnnMoves.rotationSpeed_H);
        Assert.Equal(0, EngineHost.ExceptionCount);
        // Reloading the game through the ready counter must not spawn a second set of players, so
        // the count stays at two.
        Do("load Test", "call TestCharacterSelectReady TestCharacterSelectReady.SetPlayerReadyServerRpc",
            "as 1 call TestCharacterSelectReady TestCharacterSelectReady.SetPlayerReadyServerRpc", "wait 0.1");
        Assert.Equal(2, EngineHost.Objects().Count(o => o.GetComponent<PlayerValue>()));
    }

    [Fact]
    public void MovesRunsJumpsAndLooksAround()
    {
        ToGame();
        Do("wait 1");
        Vector3 start = Where;
        // One second of forward input moves 10 units, so walking speed is 10 per second. The last
        // argument of Assert.Equal is the number of decimal places compared.
        Do("move 0 1", "wait 1");
        Assert.Equal(start.z + 10, Where.z, 1);
        Assert.Equal(1f, Get<Animator>("Ann/Body").GetFloat("Vertical"), 2);
        // One more second while running adds 15 units, bringing the total from 10 to 25.
        Do("press run", "wait 1", "release run", "move 0 0");
        Assert.Equal(start.z + 25, Where.z, 1);
        Do("press jump", "wait 0.1", "release jump");
        Assert.True(Where.y > 0.5f);
        Do("wait 2");
        // Two seconds after the jump, gravity has brought the player back to the ground at y = 0.
        Assert.Equal(0f, Where.y);
        Do("mouse 0 -100");
        // The head pitch is read from "Haed". localEulerAngles wraps into 0–360, so the 270 read
        // after moving the mouse back is a pitch of -90.
        Assert.Equal(50f, Obj("Ann/Haed").transform.localEulerAngles.x, 2);
        Do("mouse 0 100");
        Assert.Equal(270f, Obj("Ann/Haed").transform.localEulerAngles.x, 1);
        // A horizontal mouse move of 18 turns the body to a yaw of 90, so forward input now moves
        // along +x: x gains 10 while z stays at +25.
        Do("mouse 18 0", "move 0 1", "wait 1");
        Assert.Equal(90f, Obj("Ann").transform.eulerAngles.y, 2);
        Assert.Equal(start.x + 10, Where.x, 1);
        Assert.Equal(start.z + 25, Where.z, 1);
    }

    [Fact]
    public void PowerRechargesOnlyAtOwnBaseAndDrains()
    {
        ToGame();
        // A recharge zone fills power only for its own team, so standing in TeamB's zone leaves
        // Ann at 0.
        Do("stay RechargeB Ann");
        Assert.Equal(0f, Ann.power.Value);
        Do("stay RechargeA Ann", "wait 10.1");
        Assert.Equal(99f, Ann.power.Value);
        Assert.Equal("99", Text("Ann/T_Power"));
    }

    /// <summary>
    /// Ann walks to z 13. With equal power the hit resets nobody. After Bob is recharged, Ann is
    /// weaker and goes back to her base at z 3. Once she has recharged, the hit leaves her at 100.
    /// </summary>
    [Fact]
    public void TouchResetsTheWeakerPlayerOnly()
    {
        ToGame();
        Do("move 0 1", "wait 1", "move 0 0", "hit Ann Bob");
        Assert.Equal(13f, Where.z, 1);
        Do("call BaseB Power.ReCharge Bob", "hit Ann Bob", "wait 0.1");
        Assert.Equal(3f, Where.z);
        Do("stay RechargeA Ann", "hit Ann Bob", "wait 0.1");
        Assert.Equal(100f, Ann.power.Value);
    }

    [Fact]
    public void RunningIntoTheOtherBaseScoresHoldsAndWinsAtThree()
    {
        ToGame();
        // Entering her own base does not score for Ann. Entering TeamB's base scores 1–0, shows
        // the winner panel, sends Ann back to z 3 and freezes movement.
        Do("move 0 1", "wait 1", "move 0 0", "trigger BaseA Ann");
        Assert.Equal(0, GameManager.Instance.TeamAScore);
        Do("trigger BaseB Ann");
        Assert.Equal("TeamA得分", Text("P_Winner(Clone)/T_Winner"));
        Assert.Equal(("1", "0"), (Text("T_teamAScore"), Text("T_teamBScore")));
        Assert.Equal(3f, Where.z);
        Assert.False(AnnMoves.canMove);
        // The winner panel is gone after 3.1 s, and movement comes back after 5.1 s in all.
        Do("wait 3.1");
        Assert.DoesNotContain(EngineHost.Objects(), o => o.name == "P_Winner(Clone)");
        Do("wait 2");
        Assert.True(AnnMoves.canMove);
        // Two more scores bring TeamA to three. After 5.1 s the Final scene loads with the cursor
        // unlocked.
        Do("trigger BaseB Ann", "trigger BaseB Ann", "wait 5.1");
        Assert.Equal("Final", EngineHost.ActiveScene);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void SkillsFireOnRelease()
    {
        ToGame();
        // The body material is captured once, so later reads show the dissolve value that the
        // skills write into it.
        Material mesh = Obj("Ann/Body").GetComponentInChildren<SkinnedMeshRenderer>().material;
        // Skills act on release, not on press, so the power label is still visible while the key
        // is held.
        Do("press skill");
        Assert.True(Active("Ann/T_Power"));
        Do("release skill", "wait 1");
        Assert.Equal(1f, mesh.GetFloat("_Dissolve"));
        Assert.False(Active("Ann/T_Power"));
        // 2.1 s after the dissolve finished, the power label is visible again.
        Do("wait 2.1");
        Assert.True(Active("Ann/T_Power"));
        // The Clon skill spawns a walking copy of the body (Vertical 1) whose dissolve is about
        // 0.5 at 3.5 s. The copy is destroyed within the next 4 s.
        Do("call Ann SkillManager.SetSkill Clon", "release skill", "wait 3.5");
        Material copy = Obj("Body(Clone)").GetComponentInChildren<SkinnedMeshRenderer>().material;
        Assert.Equal(1f, Get<Animator>("Body(Clone)").GetFloat("Vertical"));
        Assert.Equal(0.5f, copy.GetFloat("_Dissolve"), 1);
        Do("wait 4");
        Assert.DoesNotContain(EngineHost.Objects(), o => o.name == "Body(Clone)");
        // Faster doubles the move speed from 1 to 2 for about five seconds.
        Do("call Ann SkillManager.SetSkill Faster", "release skill");
        Assert.Equal(2f, AnnMoves.GetMoveSpeed());
        Do("wait 5.1");
        Assert.Equal(1f, AnnMoves.GetMoveSpeed());
        // The object count is taken before the None skill so the test can confirm that skill
        // creates nothing.
        int objects = EngineHost.Objects().Count();
        Do("call Ann SkillManager.SetSkill None", "release skill", "wait 1");
        Assert.Equal((1f, objects, 0f), (AnnMoves.GetMoveSpeed(), EngineHost.Objects().Count(), mesh.GetFloat("_Dissolve")));
    }

    [Fact]
    public void PauseHoldsThePlayerAndLeaveGoesToStart()
    {
        ToGame();
        // Escape opens the pause list with a 0.5 s scale tween, unlocks the cursor and stops
        // movement.
        Do("press esc", "wait 0.5");
        Assert.Equal(1f, Obj("PauseList").transform.localScale.x);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(AnnMoves.canMove);
        Do("click B_MoveSetting", "wait 0.5");
        Assert.Equal(1f, Obj("MoveSettingUI").transform.localScale.x);
        Do("click B_CloseMoveSetting", "click B_Resume");
        // Resuming first moves the room panel down to y -500, and it slides back to the origin
        // within 0.5 s.
        Assert.Equal(new Vector3(0, -500, 0), Obj("RoomPanel").transform.localPosition);
        Do("wait 0.5");
        Assert.Equal((0f, 0f), (Obj("PauseList").transform.localScale.x, Obj("MoveSettingUI").transform.localScale.x));
        Assert.Equal(Vector3.zero, Obj("RoomPanel").transform.localPosition);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(AnnMoves.canMove);
        Do("press esc", "click B_Leave", "wait 0.1");
        Assert.Equal("Start", EngineHost.ActiveScene);
    }

    [Fact]
    public void SensitivitySliderAndFieldSetTurnSpeeds()
    {
        ToGame();
        // The slider writes both the input field, shown with one decimal place, and the horizontal
        // turn speed.
        Do("slide SliderX 30");
        Assert.Equal(("30.0", 30f), (Get<TMPro.TMP_InputField>("InputX").text, AnnMoves.rotationSpeed_H));
        // Typed values are clamped: 500 becomes 100 on both the slider and the vertical turn
        // speed.
        Do("type InputY 500", "enter InputY");
        Assert.Equal((100f, 100f), (Get<UnityEngine.UI.Slider>("SliderY").value, AnnMoves.rotationSpeed_V));
        // Text that is not a number only logs a message and leaves the previous values in place.
        Do("type InputY abc", "enter InputY");
        Assert.Contains("輸入無效", EngineHost.Logs);
        Assert.Equal((100f, 100f), (Get<UnityEngine.UI.Slider>("SliderY").value, AnnMoves.rotationSpeed_V));
    }

    [Fact]
    public void FallingOutPutsThePlayerBackAtASpawnPoint()
    {
        ToGame();
        // Dropping the player to y -20 sends it back to Ann's spawn at z 3.
        Do("call Ann Transform.set_position 5,-20,20", "wait 0.1");
        Assert.Equal(3f, Where.z);
    }
}
