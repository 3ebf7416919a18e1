/*
 * Shows a player's nickname by writing the fixed-size network string into a TextMeshPro label.
 */
using UnityEngine;
using TMPro;
using Unity.Collections;

public class PlayerUIManager : MonoBehaviour
{
    [Header("Text")]
    [SerializeField] private TextMeshProUGUI T_nickName;

    internal void SetNameUI(FixedString64Bytes value)
    {
        T_nickName.text = value.ToString();
    }
}
