/*
 * Controls the pause and movement-settings panels through their DoTween_Panel components and wires
 * the leave button to leave the lobby and load the Start scene.
 */
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingUI : MonoBehaviour
{
    [SerializeField] private GameObject pauseList;
    [SerializeField] private GameObject moveSettingUI;
    [SerializeField] private Button B_Leave;

    private void Awake()
    {
        B_Leave.onClick.AddListener(() => {
            GameLobby.Instance.LeaveLobby();
            Loader.Load(Loader.Scene.Start);
        });
        // Both panels start active; showing and hiding them afterwards goes through their tween
        // calls.
        pauseList.SetActive(true);
        moveSettingUI.SetActive(true);
    }
    public void ShowPause()
    {

        pauseList.GetComponent<DoTween_Panel>().PanelDoTweenOut();

        // Cursor handling is skipped when no GameUI instance exists, but the panel still animates.
        if (!GameUI.Instance)
        {
            return;
        }
        GameUI.Instance.EnableCursor();
    }

    public void HidePause()
    {
        // Every DoTween_RoomUI in the scene restarts its tween when the pause closes.
        DoTween_RoomUI[] objsOfType = FindObjectsOfType<DoTween_RoomUI>();
        pauseList.GetComponent<DoTween_Panel>().PanelUIDoTweenBack();
        foreach (var item in objsOfType)
        {
            item.StartDoTween();
        }

        if (!GameUI.Instance)
        {
            return;
        }
        GameUI.Instance.DisableCursor();
        // Gives movement back to the player, relying on LocoCharacter carrying a PlayerMovement
        // component.
        GameUI.Instance.LocoCharacter.GetComponent<PlayerMovement>().SetCanMove(true);
    }

    public void ShowMoveSetting()
    {
        moveSettingUI.GetComponent<DoTween_Panel>().PanelDoTweenOut();


        if (!GameUI.Instance)
        {
            return;
        }
        GameUI.Instance.EnableCursor();
    }

    public void HideMoveSetting()
    {
        moveSettingUI.GetComponent<DoTween_Panel>().PanelUIDoTweenBack();
    }
}
