/*
 * Collapses this lobby UI to zero scale at the parent origin on Start; LobbyUIDoTween grows it to
 * scale 1 at its captured position in 0.5 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class DoTween_LobbyUI : MonoBehaviour
{
    private Vector3 originalPos;
    void Start()
    {
        originalPos = transform.localPosition;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.zero;
    }


    public void LobbyUIDoTween()
    {
        transform.DOLocalMove(originalPos, 0.5f);
        transform.DOScale(1, 0.5f);
    }
}
