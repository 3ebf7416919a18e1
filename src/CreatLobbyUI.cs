/*
 * Panel that creates a lobby from the typed room name and the privacy toggle, slid in and out by
 * the DoTween_Panel component on the same object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreatLobbyUI : MonoBehaviour
{
	[SerializeField]
	private Button B_Close;

	[SerializeField]
	private Button B_CreatRoom;

    [SerializeField]
    private TMP_InputField InputRoomName;

	[SerializeField]
	private Toggle isPrivate;

	private void Awake()
    {
        B_CreatRoom.onClick.AddListener(() =>
        {
            // Only forwards the inputs; GameLobby raises its own start and failure events.
            GameLobby.Instance.CreatRoom(InputRoomName.text,isPrivate.isOn);

        });
        
        B_Close.onClick.AddListener(() =>
        {
            Hide();
        }
        );
    }

	private void Start()
	{
        Hide();
    }
    public void Show()
    {
        GetComponent<DoTween_Panel>().PanelDoTweenOut();
    }

    private void Hide()
    {
        GetComponent<DoTween_Panel>().PanelUIDoTweenBack();
    }
}
