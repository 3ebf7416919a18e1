/*
 * Main lobby screen: buttons open the create and join-by-code panels or quick-join, the name field
 * writes to GameMultyPlayer, and the room list is rebuilt from each GameLobby list event. List
 * entries are clones of a hidden template in the same container. The name field first pops forward
 * with a tween and, once editing ends, moves back and starts the other lobby tweens.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;

public class LobbyUI : MonoBehaviour
{
    [SerializeField]
    private Button B_CreatLobby;
    [SerializeField]
    private Button B_JoinLobby;
    [SerializeField]
    private CreatLobbyUI creatLobbyUI;
    [SerializeField]
    private Button B_JoinCode;
    [SerializeField]
    private JoinCodeUI joinCodeUI;

    [SerializeField]
    private TMP_InputField Input_RoomCode;
    [SerializeField]
    private TMP_InputField Input_PlayerName;

    [SerializeField]
    private Transform lobbyContainer;
    [SerializeField]
    private Transform lobbyTemplate;

    [SerializeField]
    private GameObject T_Noroomfound;

    private Vector3 position;

    private void Awake()
    {
        //Button initial
        B_CreatLobby.onClick.AddListener(() =>
        {
            creatLobbyUI.Show();
        });
        B_JoinLobby.onClick.AddListener(() =>
        {
            GameLobby.Instance.QuickJoin();
        });
        B_JoinCode.onClick.AddListener(() =>
        {
            joinCodeUI.Show();
        });

        // The template stays hidden and serves only as the source for clones.
        lobbyTemplate.gameObject.SetActive(false);
    }

    private void Start()
    {
        Input_PlayerName.text = GameMultyPlayer.Instance.GetPlayerName();
        // Every keystroke updates the stored name, not just the end of editing.
        Input_PlayerName.onValueChanged.AddListener((string newPlayerName) =>
        {
            GameMultyPlayer.Instance.SetPlayerName(newPlayerName);
        });
        PlayerNameDoTween();

        GameLobby.Instance.OnLobbyListChanged += GameLobby_OnLobbyListChanged;

        // Starts in the empty state until the first periodic query arrives.
        UpdateLobbyList(new List<Lobby>());
    }

    private void GameLobby_OnLobbyListChanged(object sender, GameLobby.OnLobbyListChangedEventArgs e)
    {
        UpdateLobbyList(e.lobbyList);
    }

    private void UpdateLobbyList(List<Lobby> lobbyList)
    {
        // Clears the previous clones but keeps the template, which lives in the same container.
        foreach (Transform child in lobbyContainer)
        {
            if (child == lobbyTemplate)
                continue;
            Destroy(child.gameObject);
        }
        foreach (Lobby lobby in lobbyList)
        {
            Transform lobbyTransform = Instantiate(lobbyTemplate, lobbyContainer);
            lobbyTransform.gameObject.SetActive(true);
            lobbyTransform.GetComponent<LobbyListSingleUI>().SetLobby(lobby);
        }
        // Join-by-code stays open, since private rooms are never listed.
        B_JoinCode.interactable = true;
        // An empty list disables quick join.
        if (lobbyList.Count == 0)
        {
            T_Noroomfound.SetActive(true);
            B_JoinLobby.interactable = false;
        }
        else
        {
            T_Noroomfound.SetActive(false);
            B_JoinLobby.interactable = true;
        }

    }

    private void OnDestroy()
    {
        GameLobby.Instance.OnLobbyListChanged -= GameLobby_OnLobbyListChanged;
    }
    private void PlayerNameDoTween()
    {
        RectTransform name = Input_PlayerName.GetComponent<RectTransform>();
        // The starting position is saved so PlayerNameEndEdit can move the field back.
        position = name.localPosition;
        // Both tweens run half a second, moving the field to its parent's origin at 1.5 scale.
        name.DOLocalMove(new Vector3(0, 0, 0), 0.5f);
        name.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f);
        // The listener stays attached, so every later end of edit repeats the return tweens and
        // the lobby tweens.
        Input_PlayerName.onEndEdit.AddListener(PlayerNameEndEdit);
    }

    private void PlayerNameEndEdit(string arg0)
    {
        RectTransform name = Input_PlayerName.GetComponent<RectTransform>();
        name.DOLocalMove(position, 0.5f);
        name.DOScale(new Vector3(1, 1, 1), 0.5f);
        DoTween_LobbyUI[] doTween_LobbyUI = FindObjectsOfType<DoTween_LobbyUI>();
        foreach (DoTween_LobbyUI item in doTween_LobbyUI)
        {
            item.LobbyUIDoTween();
        }
    }

    /// <summary>
    /// Grows the given object to 1.5 scale over 0.3 seconds; nothing here shrinks it back.
    /// </summary>
    public void ButtonDoTween(GameObject gameObject)
    {
        RectTransform name = gameObject.GetComponent<RectTransform>();
        name.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.3f);
    }

}
