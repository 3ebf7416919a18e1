/*
 * On Awake, destroys any NetworkManager, GameMultyPlayer and GameLobby objects that are still
 * alive, so a new session starts without them.
 */
using Unity.Netcode;
using UnityEngine;

public class StartCleanUp : MonoBehaviour
{
    private void Awake()
    {
        if(NetworkManager.Singleton != null)
        {
            Destroy(NetworkManager.Singleton.gameObject);
        }

        if(GameMultyPlayer.Instance != null)
        {
            Destroy(GameMultyPlayer.Instance.gameObject);
        }

        if(GameLobby.Instance != null)
        {
            Destroy(GameLobby.Instance.gameObject);
        }
    }
}
