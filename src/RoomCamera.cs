/*
 * Scene-wide camera singleton that turns the room view by client id parity and can record the
 * local client id on RoomManager.
 */
using Unity.Netcode;
using UnityEngine;

public class RoomCamera : NetworkBehaviour
{
    [SerializeField] private PlayerData playerData;

    public static RoomCamera instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SetCameraTransfrom()
    {
        // Even ids, such as the host's 0, turn 180 degrees about Y; odd ids, such as 1, keep the
        // default facing.
        if (NetworkManager.Singleton.LocalClientId % 2 == 0)
        {
            transform.rotation = Quaternion.Euler(0,180,0);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    public bool IsLocalClient(ulong clientId)
    {
        if(clientId == NetworkManager.Singleton.LocalClientId)
        {
            RoomManager.instance.localClientId = clientId;
            return true;
        }

        return false;
    }

}
