using UnityEngine;

namespace obvato.unity.ui.uGUIProvider
{
    /// <summary>
    /// A uGUI element: its own GameObject with a RectTransform, placed by anchors, pivot and size.
    /// Subclasses add their components in the constructor and lay themselves out in Initialize.
    /// </summary>
    public class uGUIGameObject
    {
        public uGUIGameObject() : this("GameObject") { }

        public uGUIGameObject(string objectName)
        {
            GameObject = new GameObject(objectName);
            RectTransform = GameObject.AddComponent<RectTransform>();
        }

        public GameObject GameObject { get; private set; }

        public RectTransform RectTransform { get; private set; }

        public Vector2 Pivot
        {
            get { return RectTransform.pivot; }
            set { RectTransform.pivot = value; }
        }

        public Vector2 AnchoredMin
        {
            get { return RectTransform.anchorMin; }
            set { RectTransform.anchorMin = value; }
        }

        public Vector2 AnchoredMax
        {
            get { return RectTransform.anchorMax; }
            set { RectTransform.anchorMax = value; }
        }

        public Vector2 AnchoredPosition
        {
            get { return RectTransform.anchoredPosition; }
            set { RectTransform.anchoredPosition = value; }
        }

        public Vector2 SizeDelta
        {
            get { return RectTransform.sizeDelta; }
            set { RectTransform.sizeDelta = value; }
        }

        /// <summary>
        /// The anchored position's x.
        /// </summary>
        public float X
        {
            get { return RectTransform.anchoredPosition.x; }
            set { RectTransform.anchoredPosition = new Vector2(value, RectTransform.anchoredPosition.y); }
        }

        /// <summary>
        /// The anchored position's y.
        /// </summary>
        public float Y
        {
            get { return RectTransform.anchoredPosition.y; }
            set { RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, value); }
        }

        /// <summary>
        /// Sets the default layout; called by AddChild once the element is under its parent.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Makes an element of type T under this one and initializes it.
        /// </summary>
        public T AddChild<T>() where T : uGUIGameObject, new()
        {
            var child = new T();
            child.GameObject.transform.SetParent(GameObject.transform, false);
            child.Initialize();
            return child;
        }
    }

    /// <summary>
    /// The root of a uGUI tree: a Canvas that draws its children and a raycaster that passes them
    /// the pointer's events.
    /// </summary>
    public class uGUICanvas : uGUIGameObject
    {
        public uGUICanvas() : base("Canvas")
        {
            Canvas = GameObject.AddComponent<Canvas>();
            GameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        }

        public Canvas Canvas { get; private set; }
    }

    /// <summary>Marks an element that shows an Image.</summary>
    public interface IuGUIImage { }

    /// <summary>Marks an element that shows a Text.</summary>
    public interface IuGUIText { }

    /// <summary>Marks an element that shows a RawImage.</summary>
    public interface IuGUIRawImage { }

    /// <summary>Marks an element that takes text input.</summary>
    public interface IuGUIInputField { }
}
