// Stand-in for UnityEngine's Transform and RectTransform (hierarchy and local/world placement), not Unity's code.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _lp, _ls = Vector3.one;
        internal Quaternion _lr = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent is not null) t = t._parent; return t; } }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        /// <summary>
        /// The enumerator walks a copy of the child list, so reparenting or destroying children
        /// inside a foreach still visits each original child. Unity's enumerator reads children by
        /// index from the live list, so in that case it can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) { if (Reparent(p, worldPositionStays)) Engine.RefreshTree(_go); }
        internal bool Reparent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return false;
            for (var t = p; t is not null; t = t._parent) if (t == this) { Debug.LogError("Cannot parent a transform to its own child."); return false; }
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            if (_parent is not null) _parent._children.Remove(this); else _go._scene.roots.Remove(_go);
            _parent = p;
            if (p is not null) { p._children.Add(this); SceneManager.SetScene(_go, p._go._scene); }
            else _go._scene.roots.Add(_go);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                _ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            return true;
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 localPosition { get => _lp; set => _lp = value; }
        public Quaternion localRotation { get => _lr; set => _lr = value.normalized; }
        public Vector3 localScale { get => _ls; set => _ls = value; }
        public Vector3 position
        {
            get => _parent is null ? _lp : _parent.TransformPoint(_lp);
            set => _lp = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? _lr : _parent.rotation * _lr;
            set => _lr = (_parent is null ? value : Quaternion.Inverse(_parent.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent is null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot) { position = pos; rotation = rot; }
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _lr * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public Vector3 TransformPoint(Vector3 p)
        {
            p = _lp + _lr * Vector3.Scale(_ls, p);
            return _parent is null ? p : _parent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent is not null) p = _parent.InverseTransformPoint(p);
            p = Quaternion.Inverse(_lr) * (p - _lp);
            return new Vector3(Div(p.x, _ls.x), Div(p.y, _ls.y), Div(p.z, _ls.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        List<Transform> Siblings => _parent is not null ? _parent._children : null;
        public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? _go._scene.roots.IndexOf(_go);
        public void SetSiblingIndex(int index)
        {
            if (Siblings is { } s) { s.Remove(this); s.Insert(System.Math.Clamp(index, 0, s.Count), this); }
            else { var r = _go._scene.roots; r.Remove(_go); r.Insert(System.Math.Clamp(index, 0, r.Count), _go); }
        }
        public bool IsChildOf(Transform p) { for (var t = this; t is not null; t = t._parent) if (t == p) return true; return false; }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t._children.Find(c => c._go._name == part);
                if (t is null) return null;
            }
            return t;
        }

        internal static void MakeRect(GameObject g)
        {
            Transform old = g.transform;
            var r = new RectTransform { _go = g, _parent = old._parent, _lp = old._lp, _lr = old._lr, _ls = old._ls };
            r._children.AddRange(old._children);
            foreach (var c in r._children) c._parent = r;
            if (old._parent is not null) old._parent._children[old._parent._children.IndexOf(old)] = r;
            g._comps[0] = r;
            old._dead = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// In Unity, anchoredPosition is measured from the anchor reference point and equals
        /// localPosition only for some anchor and pivot setups. Here it is always localPosition's x
        /// and y, with z kept.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}
