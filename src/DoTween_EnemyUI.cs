using DG.Tweening;
using UnityEngine;

public class DoTween_EnemyUI : MonoBehaviour
{


    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    private void OnEnable()
    {
        // Resets to zero on every enable so the elastic pop replays each time.
        transform.localScale = new Vector3(0,0,0);
        transform.DOScale(1,0.3f).SetEase(Ease.OutElastic);
    }
}
