/*
 * Start loads the Lobby scene, and Quit exits the application. Awake sets Time.timeScale back to
 * 1, so time runs normally on this screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewStartUI : MonoBehaviour
{
    [SerializeField] private Button B_Start;
    [SerializeField] Button B_Quit;

    private void Awake()
    {
        B_Start.onClick.AddListener(() => {
            Loader.Load(Loader.Scene.Lobby);
        });

        B_Quit.onClick.AddListener(() => {
            Application.Quit();
        });

        Time.timeScale = 1.0f;
    }
}
