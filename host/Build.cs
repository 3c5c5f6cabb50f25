// Helpers that lay out scene and prefab objects as a scene file would hold them.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    static class Build
    {
        /// <summary>A screen-space canvas covering the screen: its local space is centred on the screen.</summary>
        public static GameObject Canvas(string name, Camera camera = null)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            RectTransform rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            go.AddComponent<Canvas>().worldCamera = camera;
            return go;
        }

        public static Camera Camera(string name, string tag = "Untagged")
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            return go.AddComponent<Camera>();
        }

        /// <summary>A UI object under parent at a local position, with a size.</summary>
        public static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
            return go;
        }

        public static Image Image(GameObject go, string sprite = null)
        {
            Image img = go.AddComponent<Image>();
            if (sprite != null) img.sprite = Resources.Load<Sprite>(sprite);
            return img;
        }

        public static Text Text(string name, Transform parent, string text, float x = 0, float y = 0)
        {
            Text t = UI(name, parent, x, y, 300, 60).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>An image with a Button; with a target, its onClick calls that method as the scene wires it.</summary>
        public static Button Button(string name, Transform parent, float x, float y, float w = 200, float h = 80,
                                    UnityEngine.Object target = null, string method = null)
        {
            GameObject go = UI(name, parent, x, y, w, h);
            Image(go);
            Button b = go.AddComponent<Button>();
            if (target != null) b.onClick.AddPersistentListener(target, method);
            return b;
        }

        /// <summary>A button with a label child.</summary>
        public static Button Labelled(string name, Transform parent, string label, float x, float y, float w = 200, float h = 80)
        {
            Button b = Button(name, parent, x, y, w, h);
            Text(name + "Text", b.transform, label);
            return b;
        }

        public static InputField Input(string name, Transform parent, float x, float y, int limit = 0)
        {
            GameObject go = UI(name, parent, x, y, 500, 80);
            Image(go);
            InputField f = go.AddComponent<InputField>();
            f.characterLimit = limit;
            return f;
        }

        /// <summary>Wires pointer events to methods, as an EventTrigger in a scene does.</summary>
        public static EventTrigger Events(GameObject go, UnityEngine.Object target, params (EventTriggerType type, string method)[] calls)
        {
            EventTrigger t = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            foreach (var c in calls) t.Add(c.type, target, c.method);
            return t;
        }

        public static T Add<T>(this GameObject go) where T : Component { return go.AddComponent<T>(); }
    }
}
