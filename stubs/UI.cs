// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems): state that the game's code
// sets and reads back (texts, sprites, colours, alpha, the selected object). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    public class Canvas : Behaviour { }
    public class CanvasGroup : Component
    {
        float alphaValue = 1f;
        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        public bool IsActive() => enabled && gameObject.activeInHierarchy;
        public void SetNativeSize() { }
    }
    public class Text : Graphic
    {
        public string text = "";
    }
    public class Image : Graphic
    {
        public Sprite sprite;
    }
    /// <summary>A click calls the methods the scene wires to it (Unity's persistent onClick calls), each with its one argument if any.</summary>
    public class Button : MonoBehaviour
    {
        [Serializable]
        public class PersistentCall { public MonoBehaviour target; public string method; public Object argument; }
        public List<PersistentCall> onClick = new List<PersistentCall>();
        public void Click()
        {
            if (!isActiveAndEnabled) return;
            foreach (PersistentCall c in onClick) World.Call(c.target, c.method, c.argument == null ? null : new object[] { c.argument });
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => UnityEngine.Object.FindObjectOfType<EventSystem>();
        [NonSerialized] GameObject selected;
        public GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject g) => selected = g;
    }
}
