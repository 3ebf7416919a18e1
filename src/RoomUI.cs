/*
 * Wires the ready button to toggle the local player's ready state through CharacterSelectReady.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomUI : MonoBehaviour
{
    [SerializeField] private Button B_ready;

    private void Awake()
    {
        B_ready.onClick.AddListener(() => { CharacterSelectReady.instance.SetPlayerReady(); });
    }
}
