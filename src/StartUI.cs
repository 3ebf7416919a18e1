/*
 * Name-entry screen that starts a host or a client. Each button first checks the nickname and
 * shows a warning copy for three seconds if the name is empty or longer than 30 characters.
 * Otherwise it stores the name in GameMultyPlayer, starts NetworkManager in the chosen role, and
 * hides this screen.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class StartUI : NetworkBehaviour
{
    [Header("Button")]
    [SerializeField] private Button B_Host;
    [SerializeField] private Button B_Client;
    [Header("Panle")]
    public GameObject P_Warring;
    [Header("InputField")]
    [SerializeField] TMP_InputField input_PlayerName;

    void Awake()
    {
        // The limit is one above the accepted 30, so a 31st character triggers the length warning
        // instead of being cut off without notice.
        input_PlayerName.characterLimit = 31;

        B_Host.onClick.AddListener(() => {
            if (input_PlayerName.text == "")
            {
                ShowUI(P_Warring, "Please enter anick name");
                return;
            } else if(input_PlayerName.text.Length > 30) 
            {
                ShowUI(P_Warring, "Please shorten your name");
                return;
            }

            // The name is stored before the network starts, so it is already set when the
            // connection begins.
            SetNickName(input_PlayerName.text);

            Debug.Log("Start Host");
            NetworkManager.Singleton.StartHost();

            Hide(gameObject);
        });

        B_Client.onClick.AddListener(() => {
            if (input_PlayerName.text == "")
            {
                ShowUI(P_Warring, "Please enter nick name");
                return;
            } else if (input_PlayerName.text.Length > 30)
            {
                ShowUI(P_Warring, "Please shorten your name");
                return;
            }

            SetNickName(input_PlayerName.text);
            
            Debug.Log("Start Client");
            NetworkManager.Singleton.StartClient();

            Hide(gameObject);
        });
    }
   

    private void Hide(GameObject gameObject)
    {
        gameObject.SetActive(false);
    }

    void ShowUI(GameObject ui, string message)
    {
        // Instantiated as a child of this object; the prefab needs a TextMeshProUGUI in its
        // children to hold the message.
        GameObject go = Instantiate(ui, transform);
        go.GetComponentInChildren<TextMeshProUGUI>().text = message;
        Destroy(go, 3.0f);
    }

    void SetNickName(string inputNickName)
    {
        GameMultyPlayer.Instance.SetPlayerName(inputNickName);
    }
}
