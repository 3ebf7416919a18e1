/*
 * Starts hidden and appears only when the disconnect callback reports the server's client id,
 * offering a button that loads the Lobby scene.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class HostDisconnectUI : MonoBehaviour
{
    [SerializeField] private Button B_BackToLobby;

    private void Awake()
    {
        B_BackToLobby.onClick.AddListener(() => {
            Loader.Load(Loader.Scene.Lobby);
        });
    }

    // Start is called before the first frame update
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the panel keeps listening while it is
        // inactive.
        NetworkManager.Singleton.OnClientDisconnectCallback += NetworkManager_OnClientDisconnectCallback;
        Hide();
    }

    private void NetworkManager_OnClientDisconnectCallback(ulong clientId)
    {
        // Other clients leaving are ignored; only the host's disconnect shows the panel.
        if(clientId == NetworkManager.ServerClientId)
        {
            Show();
        }
    }

    private void Show()
    {
        gameObject.SetActive(true);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        NetworkManager.Singleton.OnClientDisconnectCallback -= NetworkManager_OnClientDisconnectCallback;

    }
}
