// Stand-in for Unity's uGUI (UnityEngine.UI), its EventSystems (pointer events, EventTrigger, dispatch)
// and UnityEngine.Events (UnityAction delegates, UnityEvent with persistent and runtime listeners).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // A listener saved with the scene: a method of a target object, called by name.
    public class PersistentCall { public Object target; public string methodName; }

    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Calls;

        public void AddPersistentListener(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        protected void AddCall(Delegate d) { if (d != null) (m_Calls ??= new List<Delegate>()).Add(d); }

        // Persistent calls first, then runtime listeners (a snapshot); calls on destroyed objects are skipped.
        protected void Run(object arg, int argCount, Action<Delegate> call)
        {
            foreach (var c in m_PersistentCalls.ToArray())
            {
                if (c.target == null || string.IsNullOrEmpty(c.methodName)) continue;
                var ms = new List<MethodInfo>();
                for (var t = c.target.GetType(); t != null; t = t.BaseType)
                    ms.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == c.methodName && m.GetParameters().Length <= 1));
                // A persistent method is chosen by name and parameter count only: one whose count
                // matches the event is preferred, else the first found. Unity resolves a
                // persistent call by its stored argument mode and types, which this stub does not
                // have.
                var mi = ms.FirstOrDefault(m => m.GetParameters().Length == argCount) ?? ms.FirstOrDefault();
                if (mi == null) continue;
                mi.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, mi.GetParameters().Length == 1 ? new[] { arg } : null, null);
            }
            if (m_Calls == null) return;
            foreach (var d in m_Calls.ToArray())
                if (!(d.Target is Object o) || o != null) call(d);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke() => Run(null, 0, d => ((UnityAction)d)());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) => Run(arg0, 1, d => ((UnityAction<T0>)d)(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    /// <summary>
    /// Only these seven pointer and drag interfaces are implemented in this stub, so entries for
    /// PointerEnter, Scroll, Submit and the other types are stored but never run; Unity's
    /// EventTrigger handles all of them.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get => m_Delegates ??= new List<Entry>(); }

        // Scene wiring: a persistent call to target.methodName for the given event type.
        public void Add(EventTriggerType type, Object target, string methodName)
        {
            var e = triggers.Find(x => x.eventID == type);
            if (e == null) triggers.Add(e = new Entry { eventID = type });
            e.callback.AddPersistentListener(target, methodName);
        }

        void Execute(EventTriggerType id, BaseEventData data)
        {
            for (int i = 0; i < triggers.Count; i++)
                if (triggers[i].eventID == id && triggers[i].callback != null) triggers[i].callback.Invoke(data);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => Execute(EventTriggerType.InitializePotentialDrag, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
    }

    public static class ExecuteEvents
    {
        static readonly Dictionary<EventTriggerType, (Type, Action<object, PointerEventData>)> s_Handlers = new()
        {
            [EventTriggerType.PointerDown] = (typeof(IPointerDownHandler), (h, d) => ((IPointerDownHandler)h).OnPointerDown(d)),
            [EventTriggerType.PointerUp] = (typeof(IPointerUpHandler), (h, d) => ((IPointerUpHandler)h).OnPointerUp(d)),
            [EventTriggerType.PointerClick] = (typeof(IPointerClickHandler), (h, d) => ((IPointerClickHandler)h).OnPointerClick(d)),
            [EventTriggerType.InitializePotentialDrag] = (typeof(IInitializePotentialDragHandler), (h, d) => ((IInitializePotentialDragHandler)h).OnInitializePotentialDrag(d)),
            [EventTriggerType.BeginDrag] = (typeof(IBeginDragHandler), (h, d) => ((IBeginDragHandler)h).OnBeginDrag(d)),
            [EventTriggerType.Drag] = (typeof(IDragHandler), (h, d) => ((IDragHandler)h).OnDrag(d)),
            [EventTriggerType.EndDrag] = (typeof(IEndDragHandler), (h, d) => ((IEndDragHandler)h).OnEndDrag(d)),
        };

        static List<Component> Handlers(GameObject go, Type type) =>
            go.GetComponents<Component>().Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToList();

        static GameObject GetEventHandler(GameObject root, Type type)
        {
            for (var t = root.transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && Handlers(t.gameObject, type).Count > 0) return t.gameObject;
            return null;
        }

        // The first active object from root up its parents with an enabled T handler (null if none).
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler => GetEventHandler(root, typeof(T));

        // Bubbles from target up the parents to the first active object with an enabled handler for the
        // event, calls every such handler on it in component order and returns that object (null if none).
        // bubble false: target only, as Unity's ExecuteEvents.Execute.
        public static GameObject Send(GameObject target, EventTriggerType type, PointerEventData data, bool bubble = true)
        {
            if (target == null || !s_Handlers.TryGetValue(type, out var h)) return null;
            var go = bubble ? GetEventHandler(target, h.Item1) : target;
            if (go == null || !go.activeInHierarchy) return null;
            var list = Handlers(go, h.Item1);
            foreach (var c in list) h.Item2(c, data);
            return list.Count > 0 ? go : null;
        }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = new Vector3(0, 0, -1), tangent = new Vector4(1, 0, 0, -1),
            color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero
        };
    }

    public class VertexHelper : IDisposable
    {
        List<UIVertex> m_Verts = new List<UIVertex>();
        List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Verts.Count;
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_Verts[i];
        public void AddVert(UIVertex v) => m_Verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            if (verts != null) m_Verts.AddRange(verts);
            if (indices != null) m_Indices.AddRange(indices);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int s = currentVertCount;
            m_Verts.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) m_Indices.Add(s + i);
        }

        // One vertex per triangle corner.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void Dispose() => Clear();
    }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        Color m_Color = Color.white;
        Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material
        {
            get => m_Material != null ? m_Material : (s_DefaultMaterial ??= new Material { name = "Default UI Material" });
            set => m_Material = value;
        }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;

        // The graphic's quad (corners bottom-left, top-left, top-right, bottom-right), passed through every
        // active mesh modifier on this object; returned as one vertex per triangle corner.
        public List<UIVertex> BuildMesh()
        {
            var rt = rectTransform;
            Rect r = rt != null ? rt.rect : default;
            var vh = new VertexHelper();
            Color32 c = color;
            // Every graphic, Image and Text included, gets this one plain quad in this stub, while
            // Unity's Text builds a quad per glyph and Image builds its mesh from its sprite.
            float[] xs = { r.x, r.x, r.x + r.width, r.x + r.width }, ys = { r.y, r.y + r.height, r.y + r.height, r.y };
            float[] us = { 0, 0, 1, 1 }, vs = { 0, 1, 1, 0 };
            for (int i = 0; i < 4; i++)
            {
                var v = UIVertex.simpleVert;
                v.position = new Vector3(xs[i], ys[i], 0);
                v.color = c;
                v.uv0 = new Vector2(us[i], vs[i]);
                vh.AddVert(v);
            }
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
            // Modifiers on a disabled Behaviour are skipped here; Unity's Graphic calls ModifyMesh
            // on every IMeshModifier and leaves the IsActive check to BaseMeshEffect.
            foreach (var comp in GetComponents<Component>())
                if (comp is IMeshModifier m && (!(comp is Behaviour b) || b.isActiveAndEnabled)) m.ModifyMesh(vh);
            var list = new List<UIVertex>();
            vh.GetUIVertexStream(list);
            vh.Dispose();
            return list;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = value < 0 ? 0 : value > 1 ? 1 : value; }
        public float alphaHitTestMinimumThreshold { get; set; }

        public void SetNativeSize()
        {
            // Uses the sprite's rect size as it is and leaves the anchors alone; Unity divides by
            // the pixels-per-unit ratio and first sets anchorMax to anchorMin.
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Empty in this stub, so a press changes no selection or transition state, unlike Unity's
        /// Selectable.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer click counts here; Unity's Button ignores buttons other than the left
            // one and also checks the interactable state of parent CanvasGroups.
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public OnValidateInput onValidateInput;
        public int characterLimit { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set
            {
                // This setter only truncates; Unity's also strips null characters and passes each
                // character through onValidateInput when one is set.
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }

        // The host's typing: focusing selects all (Unity's onFocusSelectAll), so the old text is
        // replaced; each character is limited, validated and appended, then editing ends.
        public void Type(string s)
        {
            text = "";
            foreach (char ch in s)
            {
                if (characterLimit > 0 && m_Text.Length >= characterLimit) break;
                char c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, ch) : ch;
                if (c == '\0') continue;
                m_Text += c;
                onValueChanged.Invoke(m_Text);
            }
            onEndEdit.Invoke(m_Text);
        }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public class SliderEvent : UnityEvent<float> { }

        RectTransform m_HandleRect;
        float m_MinValue, m_MaxValue = 1, m_Value;
        Vector2 m_Offset;
        bool m_WholeNumbers;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public RectTransform handleRect { get => m_HandleRect; set { if (m_HandleRect == value) return; m_HandleRect = value; UpdateVisuals(); } }
        /// <summary>
        /// With no setters, minValue and maxValue stay 0 and 1 and wholeNumbers stays false in this
        /// stub; Unity lets all three be set.
        /// </summary>
        public float minValue { get => m_MinValue; }
        public float maxValue { get => m_MaxValue; }
        public bool wholeNumbers { get => m_WholeNumbers; }
        public float value { get => wholeNumbers ? MathF.Round(m_Value) : m_Value; set => Set(value); }

        public float normalizedValue
        {
            get => minValue == maxValue ? 0 : Clamp01((value - minValue) / (maxValue - minValue));
            set => this.value = minValue + (maxValue - minValue) * Clamp01(value);
        }

        static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;

        void Set(float input)
        {
            float v = input < minValue ? minValue : input > maxValue ? maxValue : input;
            if (wholeNumbers) v = MathF.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            onValueChanged.Invoke(v);
        }

        // Handle centred on the value along its parent's width.
        void UpdateVisuals()
        {
            float n = normalizedValue;
            if (m_HandleRect != null && m_HandleRect.parent is RectTransform hp)
            {
                Rect r = hp.rect;
                var p = m_HandleRect.localPosition;
                // Moves the handle's localPosition along x only; Unity's Slider sets the handle's
                // anchors to the normalized value, honours its direction and also resizes a fill
                // rect.
                m_HandleRect.localPosition = new Vector3(r.x + n * r.width, p.y, p.z);
            }
        }

        bool MayDrag() => IsActive() && interactable;

        void UpdateDrag(PointerEventData eventData)
        {
            var area = m_HandleRect != null ? m_HandleRect.parent as RectTransform : transform as RectTransform;
            if (area == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, null, out Vector2 local);
            Rect r = area.rect;
            if (r.width > 0) normalizedValue = Clamp01((local.x - m_Offset.x - r.x) / r.width);
        }

        // As in Unity, a press on the handle keeps the pointer's offset from its centre (the handle does not
        // move); a press elsewhere makes the handle jump to the pointer.
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (!MayDrag()) return;
            m_Offset = Vector2.zero;
            if (m_HandleRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, null))
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, null, out m_Offset);
            else UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (MayDrag()) UpdateDrag(eventData);
        }

        /// <summary>
        /// Empty in this stub; Unity's Slider turns off the event's drag threshold here.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }
}
