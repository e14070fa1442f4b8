// Stand-in for the engine's UI (UnityEngine.UI, Canvas, CanvasGroup, UnityEvent), TextMeshPro (TMPro) and
// the UI Extensions ScrollSnap. Nothing is drawn: Engine.Screen prints what these hold.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
        public bool overrideSorting;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        // The size of the sprite's rect.
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                ((RectTransform)transform).sizeDelta = sprite.rect.size;
            }
        }
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class ScrollRect : Behaviour
    {
        public bool vertical = true;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
    }

    public class VerticalLayoutGroup : Behaviour
    {
    }
}

namespace UnityEngine.UI.Extensions
{
    // Keeps the current page and shows only it: the pages are the children of its first child (the content).
    public class ScrollSnap : Behaviour
    {
        int page;

        public void NextScreen() => ChangePage(page + 1);

        public void PreviousScreen() => ChangePage(page - 1);

        /// <summary>
        /// The page index is clamped to the content's children, and a page is shown by activating
        /// only that child; the UI Extensions control instead scrolls its content to the page.
        /// </summary>
        public void ChangePage(int page)
        {
            Transform content = transform.GetChild(0);
            this.page = Math.Max(0, Math.Min(page, content.childCount - 1));
            for (int i = 0; i < content.childCount; i++)
            {
                content.GetChild(i).gameObject.SetActive(i == this.page);
            }
        }

        void Start() => ChangePage(page);
    }
}

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
