/*
 * Drags a UI item at 60% opacity and on release always puts it back at startPos, a public field
 * that nothing here sets.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemGameKeoThaUpdate : MonoBehaviour, IDragHandler, IEventSystemHandler, IEndDragHandler
{
    public Vector3 startPos;

    //Get component
    private RectTransform rectransform;
    private Canvas canvas;
    private CanvasGroup canvasGroup;

     private void Awake()
    {
        rectransform = GetComponent<RectTransform>();
        canvas = FindObjectOfType<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        canvasGroup.alpha = 0.6f;
        // The pointer delta in screen pixels, divided by the canvas scale factor, gives the change
        // in anchored position.
        rectransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        canvasGroup.alpha = 1f;
        this.transform.localPosition = startPos;
    }

}
