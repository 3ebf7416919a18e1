/*
 * Panel whose button joins a lobby with the typed code through GameLobby; Show and Hide run the
 * DoTween_Panel tweens on this object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinCodeUI : MonoBehaviour
{
    [SerializeField]
    private Button B_JoinWithCode;

    [SerializeField]
    private TMP_InputField input_RoomCode;

    private void Awake()
    {
        B_JoinWithCode.onClick.AddListener(() =>
        {
            GameLobby.Instance.JoinWithCode(input_RoomCode.text);
        });
    }
    public void Show()
    {
        GetComponent<DoTween_Panel>().PanelDoTweenOut();
    }
    public void Hide()
    {
        GetComponent<DoTween_Panel>().PanelUIDoTweenBack();
    }
}
