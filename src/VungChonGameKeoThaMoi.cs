using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class VungChonGameKeoThaMoi : MonoBehaviour, IDropHandler, IEventSystemHandler 
{
    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log("DROPPPPPPPPPPPPPPPPPPPPPPPPPPPPPP");
        // One flag serves all drop zones, so it records that some zone took a drop, not which one.
        GameKeoThaNewController.instante.boolStayTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Stops the swing of an earlier entry, then snaps to -10 degrees and swings to +10 and back
        // for as long as the trigger lasts.
        transform.DOKill();
        transform.DOLocalRotate(new Vector3(0, 0, -10), 0);
        transform.DOLocalRotate(new Vector3(0, 0, 10), 0.2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {

        transform.DOKill();
        transform.DOLocalRotate(Vector3.zero, 0);
        GameKeoThaNewController.instante.boolStayTrigger = false;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
    }

}
