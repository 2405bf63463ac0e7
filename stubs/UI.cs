// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems): state that the game's code
// sets and reads back (texts, sprites, colours, alpha, the selected object). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
    }
    public class CanvasGroup : Component
    {
        float alphaValue = 1f;
        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        public bool IsActive() => enabled && gameObject.activeInHierarchy;
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;
        public void SetNativeSize() { }
    }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }
    public class RawImage : MaskableGraphic { public Texture texture; }
    public class Selectable : MonoBehaviour { public bool interactable = true; public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject); }
    /// <summary>A click calls the methods the scene wires to it (Unity's persistent onClick calls), each with its one argument if any.</summary>
    public class Button : Selectable
    {
        [Serializable]
        public class PersistentCall { public MonoBehaviour target; public string method; public Object argument; }
        public List<PersistentCall> onClick = new List<PersistentCall>();
        public void Click()
        {
            if (!interactable || !IsActiveAndEnabled()) return;
            foreach (PersistentCall c in onClick) World.Call(c.target, c.method, c.argument == null ? null : new object[] { c.argument });
        }
        bool IsActiveAndEnabled() => isActiveAndEnabled;
    }
    public class Slider : Selectable { public float value, minValue, maxValue = 1; }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => UnityEngine.Object.FindObjectOfType<EventSystem>();
        [NonSerialized] GameObject selected;
        public GameObject currentSelectedGameObject => selected;
        public GameObject firstSelectedGameObject;
        public void SetSelectedGameObject(GameObject g) => selected = g;
    }
}
