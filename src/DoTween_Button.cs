/*
 * Grows a UI button to 1.2 scale over 0.1 seconds while the pointer is over it, swapping in an
 * optional highlight sprite, and restores the captured scale and sprite on exit; both handlers do
 * nothing while the button is not interactable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DoTween_Button : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Button button;
    private Image image;
    private Vector3 originalScale;
    private Sprite originalSprite;
    [SerializeField] private Sprite selectSprite;


    void Start()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        // Captured once here so that exit returns to the scene's own scale rather than to 1.
        originalScale = transform.localScale;
        originalSprite = image.sprite;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!button.interactable) return;
        if (selectSprite)
        {
            image.sprite = selectSprite;
        }
        transform.DOScale(1.2f, 0.1f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!button.interactable) return;
      
        image.sprite = originalSprite;
        transform.DOScale(originalScale, 0.1f);
    }
}
