/*
 * Holds one drag-and-drop question: its voice clip, image and position, plus parallel lists for
 * draggable items and drop zones that are matched by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataGameKeoThaNew
{
    public AudioClip voiceQues;
    public Sprite spriteQues;
    public Vector3 localPosQues;

    public List<Vector3> localPosItem = new List<Vector3>();
    public List<Sprite> spriteItem = new List<Sprite>();
    public List<string> textItem = new List<string>();

    public List<Vector3> localPosVungChon = new List<Vector3>();
    public List<Sprite> spriteVungChon = new List<Sprite>();
    public List<string> textVungChon = new List<string>();
}
