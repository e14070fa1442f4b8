using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the scene's popups so that they can all be closed at once.
/// </summary>
public class PopupManager : MonoBehaviour
{
    private static PopupManager instance;

    [SerializeField] List<GameObject> _popups = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public static void HideAll()
    {
        if (instance == null)
        {
            return;
        }
        foreach (GameObject popup in instance._popups)
        {
            popup.SetActive(false);
        }
    }
}
