/*
 * Keeps a panel at zero scale on startTransform's local position until PanelDoTweenOut moves and
 * scales it to its authored spot in 0.3 seconds; PanelUIDoTweenBack shrinks it back there in 0.2
 * seconds.
 */
using DG.Tweening;
using UnityEngine;

public class DoTween_Panel : MonoBehaviour
{

    [SerializeField] private Transform startTransform;
    private Vector3 endPos;
    void Start()
    {
        gameObject.SetActive(true);
        endPos = transform.localPosition;
        transform.localPosition = startTransform.localPosition;
        transform.localScale = new Vector3(0, 0, 0);
    }

    public void PanelDoTweenOut()
    {
        transform.DOLocalMove(endPos, 0.3f);
        transform.DOScale(1, 0.3f);
    }

    public void PanelUIDoTweenBack()
    {
        transform.DOLocalMove(startTransform.localPosition, 0.2f);
        transform.DOScale(0, 0.2f);
    }
}
