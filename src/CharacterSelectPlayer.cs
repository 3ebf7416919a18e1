/*
 * Drives one lobby slot, fixed by characterIndex, from the networked player data. Whenever the
 * player list or the ready state changes, UpdatePlayer either hides the slot or shows it. When
 * shown, it copies that player's ready flag, name, body model, animation avatar, team and client
 * id into the slot's components. Showing the local player's slot also moves the main camera to
 * that slot's camera anchor. The kick button removes the slot's player from both the lobby and the
 * multiplayer session.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterSelectPlayer : MonoBehaviour
{
    [SerializeField] private int characterIndex;
    [SerializeField] private GameObject readyUi;
    [SerializeField] private GameObject playerObj;
    [SerializeField] private GameObject characterCamera;
    [SerializeField] private Button B_kick;
    [SerializeField] private TextMeshProUGUI T_PlayerName;
    public bool isReady;
    [SerializeField] private PlayerVisual playerVisual;
    [SerializeField] private PlayerAnimation playerAnimation;
    [SerializeField] private PlayerValue playerValue;

    private void Awake() {
        B_kick.onClick.AddListener(() => {
            // The player is looked up at click time, not cached, so the kick targets whoever holds
            // this index now.
            PlayerData playerData = GameMultyPlayer.Instance.GetPlayerDataFromPlayerIndex(characterIndex);
            GameLobby.Instance.KickPlayer(playerData.playerId.ToString());
            GameMultyPlayer.Instance.KickPlayer(playerData.clientId);
        });
    }

    private void Start() {
        GameMultyPlayer.Instance.OnPlayerDataNetworkListChanged += GameMultyPlayer_OnPlayerDataNetworkListChanged;
        CharacterSelectReady.instance.OnReadyChanged += CharacterSelectReady_OnReadyChanged;
        UpdatePlayer();
    }

    private void CharacterSelectReady_OnReadyChanged(object sender, System.EventArgs e)
    {
        UpdatePlayer();
    }

    private void GameMultyPlayer_OnPlayerDataNetworkListChanged(object sender, System.EventArgs e)
    {
        UpdatePlayer();

    }

    private void UpdatePlayer(){
        // The data lookups below and in Show run only after this check, so an empty slot is hidden
        // without reading player data.
        if(GameMultyPlayer.Instance.IsPlayerIndexConnected(characterIndex))
        {
            Show();

            PlayerData playerData = GameMultyPlayer.Instance.GetPlayerDataFromPlayerIndex(characterIndex);
            readyUi.SetActive(playerData.isReady);
            T_PlayerName.text = playerData.playerName.ToString();
            playerVisual.SetPlayerOutLook(GameMultyPlayer.Instance.GetPlayerOutLook(playerData.bodyId),characterIndex);
            playerAnimation.SetPlayerAvatar(GameMultyPlayer.Instance.GetPlayerAvatar(playerData.bodyId),characterIndex);
            playerValue.playerTeam.Value = playerData.playerTeam;
            playerValue.playerName = playerData.playerName.ToString();
            playerValue.clientId = playerData.clientId;
        }else{
            Hide();
        }
    }

    private void Show(){
        playerObj.SetActive(true);
        // Only the local client's own slot moves Camera.main, so each client ends up looking at
        // its own character.
        if(RoomCamera.instance.IsLocalClient(GameMultyPlayer.Instance.GetPlayerDataFromPlayerIndex(characterIndex).clientId))
            {
                Camera.main.transform.position = characterCamera.transform.position;
                Camera.main.transform.rotation = characterCamera.transform.rotation;
            }
    }

    private void Hide(){
        playerObj.SetActive(false);
    }

    private void OnDestroy() {
        GameMultyPlayer.Instance.OnPlayerDataNetworkListChanged -= GameMultyPlayer_OnPlayerDataNetworkListChanged;
    }
}
