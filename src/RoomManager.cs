/*
 * Room singleton holding the local team and client id. When no NetworkManager exists, it returns
 * to the Lobby scene.
 */
using Unity.Netcode;

public class RoomManager : NetworkBehaviour
{
    public Team myTeam;

    public ulong localClientId;

    public static RoomManager instance { get; private set; }

    private void Awake()
    {
        instance = this;
        if(NetworkManager.Singleton == null)
        {
            Loader.Load(Loader.Scene.Lobby);
        }
    }
}
