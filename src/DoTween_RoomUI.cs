using DG.Tweening;
using UnityEngine;

public class DoTween_RoomUI : MonoBehaviour
{
    [SerializeField] Vector3 startPos;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        StartDoTween();
    }

    public void StartDoTween()
    {

        // Reads the current position as the target, so calling this again before the previous
        // tween ends targets a mid-flight point.
        var endPos = transform.localPosition;
        transform.localPosition = startPos;
        transform.DOLocalMove(endPos, 0.5f).SetEase(Ease.OutBack);
    }
}
