/*
 * Swaps a character's model by destroying every child under body, from the last index down, then
 * instantiating the given prefab as its child.
 */
using UnityEngine;

public class PlayerVisual : MonoBehaviour
{
    [SerializeField] private Transform body;

    private void Awake()
    {
    }   

    public void SetPlayerOutLook(GameObject newPlayerBody, int characterIndex = 0)
    {
        for (int i = body.childCount - 1; i >= 0; i--)
        {
            Destroy(body.GetChild(i).gameObject);
        }

        Instantiate(newPlayerBody, body);
    }
}
