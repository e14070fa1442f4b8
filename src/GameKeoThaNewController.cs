/*
 * Sets up one drag-and-drop question from a list filled in the inspector. It shows the round
 * counter, places the question image, spawns a pulsing draggable item and a drop zone for each
 * entry, and plays the question's voice. A static instance exposes the shared boolStayTrigger
 * flag, which item and drop-zone scripts set and read during a drag. Only the question at
 * cauHoiHienTai is built, once, at Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class GameKeoThaNewController : MonoBehaviour
{
    // data
    public List<DataGameKeoThaNew> listDataGameKeoThaNew = new List<DataGameKeoThaNew>();

    //Get component
    public static GameKeoThaNewController instante;

    public int gameId;

    public RawImage AnhNenOrVideo;

    public Image spriteQues;

    public GameObject Item;

    public Transform ParentItem;

    public GameObject VungChon;

    public Transform ParentVungChon;

    public Text Round;

    //Boolean
    public bool boolStayTrigger; //bool vùng này có đc chứa item không.

    //Số
    public int cauHoiHienTai;

    private void Awake()
    {
        // Set in Awake so that items and zones can reach the flag from their own callbacks; the
        // last controller to wake wins.
        instante = this;
    }

    void Start()
    {
        PlayGame(cauHoiHienTai);
    }

    void PlayGame(int cauHoiHienTai)
    {
        
        StartCoroutine(_playGame(cauHoiHienTai));
    }

    IEnumerator _playGame(int cauHoiHienTai)
    {
        // Update so cau hoi
        Round.text =  (cauHoiHienTai + 1).ToString() + "/" + listDataGameKeoThaNew.Count.ToString();
        // end

        spriteQues.sprite = listDataGameKeoThaNew[cauHoiHienTai].spriteQues;
        spriteQues.transform.localPosition = listDataGameKeoThaNew[cauHoiHienTai].localPosQues;
        spriteQues.SetNativeSize();

        // Each item list is read by the same index, so localPosItem and textItem need at least as
        // many entries as spriteItem.
        for (int i = 0; i < listDataGameKeoThaNew[cauHoiHienTai].spriteItem.Count; i++)
        {
            GameObject ItemSpawn = Instantiate(Item, ParentItem);

            ItemSpawn.GetComponent<Image>().sprite = listDataGameKeoThaNew[cauHoiHienTai].spriteItem[i];
            ItemSpawn.GetComponent<Image>().SetNativeSize();

            // Sizes the collider to the sprite's pixel rect so trigger contacts line up with the
            // drawn item.
            ItemSpawn.GetComponent<BoxCollider2D>().size = ItemSpawn.GetComponent<Image>().sprite.rect.size;

            ItemSpawn.transform.localPosition = listDataGameKeoThaNew[cauHoiHienTai].localPosItem[i];

            // tạo item, set sprite, set vị trí. Xong set text
            ItemSpawn.transform.GetChild(0).GetComponent<Text>().text = listDataGameKeoThaNew[cauHoiHienTai].textItem[i];
            // tạo effect phóng to phóng nhỏ
            ItemSpawn.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        for (int i = 0; i < listDataGameKeoThaNew[cauHoiHienTai].spriteVungChon.Count; i++)
        {
            GameObject ItemSpawn = Instantiate(VungChon, ParentVungChon);

            ItemSpawn.GetComponent<Image>().sprite = listDataGameKeoThaNew[cauHoiHienTai].spriteVungChon[i];
            ItemSpawn.GetComponent<Image>().SetNativeSize();

            ItemSpawn.GetComponent<BoxCollider2D>().size = ItemSpawn.GetComponent<Image>().sprite.rect.size;
            ItemSpawn.transform.localPosition = listDataGameKeoThaNew[cauHoiHienTai].localPosVungChon[i];

            ItemSpawn.transform.GetChild(0).GetComponent<Text>().text = listDataGameKeoThaNew[cauHoiHienTai].textVungChon[i];
        }


        SoundManager.instance.fxSource.clip = listDataGameKeoThaNew[cauHoiHienTai].voiceQues;
        SoundManager.instance.fxSource.Play();
        // Nothing follows this wait, so the coroutine ends when the voice clip finishes.
        yield return new WaitForSeconds(listDataGameKeoThaNew[cauHoiHienTai].voiceQues.length);
    }
}
