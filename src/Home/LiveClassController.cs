using UnityEngine;

/// <summary>
/// The live class screen; its second canvas holds the popups.
/// </summary>
public class LiveClassController : MonoBehaviour
{
    public Canvas canvas2;
}
