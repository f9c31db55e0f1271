// Stand-in for the Unity engine: Component, Behaviour, Transform and RectTransform (hierarchy and TRS, no layout pass).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string tag) { return go.CompareTag(tag); }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                    return;
                enabledField = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && go.activeInHierarchy; } }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.destroyed && p.go.transform != p)
                p = p.go.transform;    // a Transform replaced by a RectTransform
            if (p == parentT)
                return;
            for (Transform t = p; t != null; t = t.parentT)
                if (t == this)
                {
                    Debug.LogError("Cannot set the parent of '" + name + "' to one of its children");
                    return;
                }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasDontDestroy = go.Root.dontDestroy;
            if (parentT != null)
                parentT.children.Remove(this);
            parentT = p;
            if (p != null)
                p.children.Add(this);
            else
                go.dontDestroy = wasDontDestroy;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            // Reparenting here only brings Awake, OnEnable and OnDisable in line with the new
            // active state; unlike Unity, no OnTransformParentChanged or
            // OnTransformChildrenChanged message is sent.
            Engine.Refresh(go);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform found = null;
                foreach (Transform c in t.children)
                    if (c.name == part)
                    {
                        found = c;
                        break;
                    }
                if (found == null)
                    return null;
                t = found;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null)
                return;
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        // ---- position, rotation, scale ----

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        /// <summary>
        /// The local scales are multiplied axis by axis up the chain, and every rotation between
        /// levels is ignored. Unity derives lossyScale from the world matrix, so the two differ
        /// under a rotated parent with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScl;
                for (Transform t = parentT; t != null; t = t.parentT)
                    s = new Vector3(s.x * t.localScl.x, s.y * t.localScl.y, s.z * t.localScl.z);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentT == null ? p : parentT.InverseTransformPoint(p);
            v = Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0)
                return Quaternion.identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
    }

    // No layout pass: anchored position is the local position relative to the anchor reference point in the parent's rect.
    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotField = new Vector2(0.5f, 0.5f);
        internal Vector2 sizeDeltaField = new Vector2(100, 100);

        public Vector2 anchorMin { get { return anchorMinField; } set { Keep(() => anchorMinField = value); } }
        public Vector2 anchorMax { get { return anchorMaxField; } set { Keep(() => anchorMaxField = value); } }
        public Vector2 pivot { get { return pivotField; } set { pivotField = value; } }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaField; }
            set
            {
                if (sizeDeltaField.x == value.x && sizeDeltaField.y == value.y)
                    return;
                sizeDeltaField = value;
                DimensionsChanged();
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference();
                return new Vector2(localPos.x - r.x, localPos.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference();
                localPos = new Vector3(value.x + r.x, value.y + r.y, localPos.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-pivotField.x * size.x, -pivotField.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// Any root Canvas takes the screen size here, whatever its render mode or scale factor. In
        /// Unity, a world-space canvas keeps its own size, and a scaled screen-space canvas is the
        /// screen size divided by its scale factor.
        /// </summary>
        Vector2 Size()
        {
            if (!(parentT is RectTransform) && go.GetComponent<Canvas>() != null)
                return new Vector2(Screen.width, Screen.height);    // a root canvas covers the screen
            Vector2 parentSize = ParentSize();
            return new Vector2(sizeDeltaField.x + parentSize.x * (anchorMaxField.x - anchorMinField.x),
                               sizeDeltaField.y + parentSize.y * (anchorMaxField.y - anchorMinField.y));
        }

        Vector2 ParentSize()
        {
            var p = parentT as RectTransform;
            if (p != null)
            {
                Rect r = p.rect;
                return new Vector2(r.width, r.height);
            }
            return Vector2.zero;
        }

        // The anchor point in the parent's space (as the pivot would sit at anchoredPosition zero).
        Vector2 AnchorReference()
        {
            var p = parentT as RectTransform;
            if (p == null)
                return Vector2.zero;
            Rect r = p.rect;
            float ax = anchorMinField.x + (anchorMaxField.x - anchorMinField.x) * pivotField.x;
            float ay = anchorMinField.y + (anchorMaxField.y - anchorMinField.y) * pivotField.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }

        // Changing anchors keeps the anchored position, as the engine does.
        void Keep(Action change)
        {
            Vector2 a = anchoredPosition;
            change();
            anchoredPosition = a;
            DimensionsChanged();
        }

        void DimensionsChanged()
        {
            if (Engine.Deferring || go.InPrefab || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
            {
                var ui = c as EventSystems.UIBehaviour;
                if (ui != null && ui.awoken)
                    Messages.Send(ui, "OnRectTransformDimensionsChange");
            }
        }
    }
}
