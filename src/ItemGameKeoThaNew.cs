/*
 * Lets a spawned answer item be dragged across the canvas and returns it to where it was pressed
 * unless a drop zone accepted it. Pressing records its position, clears the shared flag and starts
 * a wobble. Releasing restores the pulse, and dragging moves and dims the item.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemGameKeoThaNew : MonoBehaviour, IDragHandler, IEventSystemHandler, IEndDragHandler
{
    private RectTransform rectransform;
    private Canvas canvas;
    GameObject obj;
    Vector3 pos;

    private void Awake()
    {
        rectransform = GetComponent<RectTransform>();
        // The first Canvas found supplies the scale factor that turns pointer pixels into anchored
        // units.
        canvas = FindObjectOfType<Canvas>();
    }

    private void OnMouseDown()
    {
        obj = this.gameObject;
        pos = this.gameObject.transform.localPosition;
        GameKeoThaNewController.instante.boolStayTrigger = false;
        // Kills the controller's pulse before the swing between -10 and 10 degrees starts.
        transform.DOKill();
        transform.DOLocalRotate(new Vector3(0, 0, -10), 0);
        transform.DOLocalRotate(new Vector3(0, 0, 10), 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    private void OnMouseUp()
    {
        transform.DOKill();
        obj.transform.DOScale(new Vector3(1, 1, 1), 0);
        obj.transform.DOLocalRotate(new Vector3(0, 0, 0),0);
        obj.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Raycasts come back only at drag end, so during the drag the zone under the pointer, not
        // this item, receives the drop.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        GetComponent<Image>().DOFade(0.6f, 0);
        // At a scale factor of 2, a 10 pixel pointer move shifts the item 5 units.
        rectransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = true;

        // The shared flag is cleared when this item is picked up and set by a drop zone's OnDrop, so
        // it tells of this drop only.
        if (GameKeoThaNewController.instante.boolStayTrigger)
        {
            Debug.Log("abccccccccccc");
        }
        else
        {
            // Returns the item to the position recorded on press.
            transform.localPosition = pos;
        }
        
        GetComponent<Image>().DOFade(1, 0);
    }
}
