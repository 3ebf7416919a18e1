/*
 * Shows this object during a join attempt and hides it on failure, through two GameMultyPlayer
 * events subscribed in Start and dropped in OnDestroy.
 */
using UnityEngine;

public class ConnectingUI : MonoBehaviour
{
    private void Start()
    {
        GameMultyPlayer.Instance.OnTryingToJoinGame += GameMultyPlayer_OnTryingToJoinGame;
        GameMultyPlayer.Instance.OnFailedToJoinGame += GameMultyPlayer_OnFailedToJoinGame;

        // Deactivating keeps the subscriptions, so the next join event can turn the object back
        // on.
        Hide();
    }

    private void GameMultyPlayer_OnFailedToJoinGame(object sender, System.EventArgs e)
    {
        Hide();
    }

    private void GameMultyPlayer_OnTryingToJoinGame(object sender, System.EventArgs e)
    {
        Show();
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
        GameMultyPlayer.Instance.OnTryingToJoinGame -= GameMultyPlayer_OnTryingToJoinGame;
        GameMultyPlayer.Instance.OnFailedToJoinGame -= GameMultyPlayer_OnFailedToJoinGame;
    }
}
