/*
 * Holds a player's networked team and power and runs the power-based contest. The server writes
 * the team from the owner's PlayerData on spawn. The owner writes power, refills it through
 * ReCharge and lowers it by one every minusTime seconds. When players of different teams collide,
 * the one with less power is reset through a server RPC that relays to clients, where only the
 * owner zeroes its power and respawns. In the Game scene it also names the object, sets the body
 * model and shows a power label that faces the local camera.
 */
using UnityEngine;
using Unity.Netcode;
using Unity.Collections;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class PlayerValue : NetworkBehaviour
{
    [SerializeField] private PlayerUIManager playerUI;
    [SerializeField] private PlayerVisual playerVisual;
    private PlayerMovement playerMovement;

    public NetworkVariable<Team> playerTeam = new NetworkVariable<Team>(Team.TeamA,NetworkVariableReadPermission.Everyone,NetworkVariableWritePermission.Server);
    /// <summary>
    /// Owner write permission is why ReCharge, MinusPower and the reset change the value only on
    /// the owning client.
    /// </summary>
    public NetworkVariable<float> power = new NetworkVariable<float>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

    public PlayerData playerData {get; private set;}

    public TextMeshProUGUI T_Power;
    public float maxPower = 100;
    [SerializeField] private float maxFalling;
    public string playerName;
    public ulong clientId;

    [SerializeField] private float minusTime = 10;
    private float countTime;

    private void Awake()
    {
        
    }

    void Start()
    {
        if(SceneManager.GetActiveScene().name == "Game")
        {
            // Looked up by OwnerClientId, so each copy of the object reads the data of the client
            // that owns it, not of the local client.
            playerData = GameMultyPlayer.Instance.GetPlayerDataFromClientId(OwnerClientId);
            Debug.Log("PlayerData/BodyId: " + playerData.bodyId);

            playerVisual.SetPlayerOutLook(GameMultyPlayer.Instance.GetPlayerOutLook(playerData.bodyId),0);

            playerMovement = GetComponent<PlayerMovement>();

            this.name = playerData.playerName.ToString();
            gameObject.name = this.name;

            if(IsOwner)
            {
                GameManager.Instance.localPlayer = transform;

                MouseSensitivity[] mouseSensitivities = FindObjectsOfType<MouseSensitivity>();
                foreach(var value in mouseSensitivities)
                {
                    value.SetSensitivity(50);
                }
            }

            T_Power.gameObject.SetActive(true);
        }
        else
        {
            T_Power.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if(SceneManager.GetActiveScene().name != "Game")
        {
            return;
        }


        // Falling to maxFalling or below sends the player back to the team spawn; power is kept.
        if(transform.position.y <= maxFalling)
        {
            playerMovement.SetPlayerTransform();
        }

        if(IsOwner)
        {
            // countTime accumulates frame time; e.g. with minusTime 10 the owner loses one power
            // point roughly every ten seconds while power is above zero.
            if(countTime < minusTime)
            {
                countTime += Time.deltaTime;
            }
            else
            {
                countTime = 0;
                if(power.Value > 0)
                {
                    MinusPower();
                }
            }
        }

        T_Power.text = power.Value.ToString();
        T_Power.transform.LookAt(GameManager.Instance.localPlayerCam);
        
    }

    public override void OnNetworkSpawn()
    {
        PlayerData ownerData = GameMultyPlayer.Instance.GetPlayerDataFromClientId(OwnerClientId);
        // The team is the server's to write; clients receive it.
        if (IsServer)
        {
            playerTeam.Value = ownerData.playerTeam;
        }
        if(IsOwner)
        {
            playerUI.SetNameUI(ownerData.playerName);
        }
    }

    public PlayerData GetPlayerData(){
        return playerData;
    }

    void OnNickNameChanged(FixedString64Bytes oldName, FixedString64Bytes newName)
    {
        Debug.Log($"Player name {oldName} change name to {newName}");
        playerUI.SetNameUI(newName);
    }

    public void ReCharge(){

        if(!IsOwner)
        {
            return;
        }

        power.Value = maxPower;
    }

    public void MinusPower(){
        power.Value -= 1;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ResetPlayerServerRpc(){
        ResetPlayerClientRpc();
    }

    [ClientRpc]
    public void ResetPlayerClientRpc(){
        // The ClientRpc reaches every client, but only the owner may write power and drives the
        // movement, so the others ignore it.
        if(!IsOwner)
        {
            return;
        }

        power.Value = 0;
        playerMovement.SetPlayerTransform();
    }

    private void OnControllerColliderHit(ControllerColliderHit hit) {
        PlayerValue hitPlayer = hit.gameObject.GetComponent<PlayerValue>();

        if(!hitPlayer)
        {
            return;
        }

        if(hitPlayer.playerTeam.Value == playerTeam.Value)
        {
            return;
        }

        // Equal power resets neither player; otherwise the weaker side is reset, whichever object
        // detected the hit.
        if(hitPlayer.power.Value > power.Value)
        {
            Debug.Log(hitPlayer.name + " win");
            ResetPlayerServerRpc();
        }
        else
        {
            if(hitPlayer.power.Value < this.power.Value)
            {
                hitPlayer.ResetPlayerServerRpc();
            }
        }
    }
}
