// Stand-in for Unity's Transform: the parent/children hierarchy and world values composed from the parents'
// position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        internal void CopyLocal(Transform _t) { localPosition = _t.localPosition; localScale = _t.localScale; localRotation = _t.localRotation; }

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int _index) { return children[_index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform _parent) { SetParent(_parent, true); }
        public void SetParent(Transform _parent, bool _worldPositionStays) {
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            GameObject go = gameObject;
            if (parentTr != null) parentTr.children.Remove(this);
            else if (go.ownScene != null) go.ownScene.roots.Remove(go);
            parentTr = _parent;
            if (_parent != null) { _parent.children.Add(this); go.ownScene = null; }
            else { SceneData s = PlayerLoop.SceneForNew(); go.ownScene = s; if (s != null) s.roots.Add(go); }
            if (_worldPositionStays) {
                position = pos; rotation = rot;
                Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) PlayerLoop.ActivationChanged(go, isActive);
        }
        static float Div(float _a, float _b) { return _b == 0 ? 0 : _a / _b; }


        public Transform Find(string _path) {
            Transform t = this;
            foreach (string part in _path.Split('/')) {
                // Children marked destroyed are passed over at once. In Unity, an object given to
                // Destroy stays until the end of the frame, so Find can still return it.
                t = t.children.Find(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        internal string Path() { return parentTr == null ? name : parentTr.Path() + "/" + name; }

        public Vector3 position {
            get { return parentTr == null ? localPosition : parentTr.TransformPoint(localPosition); }
            set { localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return parentTr == null ? localRotation : parentTr.rotation * localRotation; }
            set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale {
            get { return parentTr == null ? localScale : Vector3.Scale(parentTr.lossyScale, localScale); }
        }


        public Vector3 TransformPoint(Vector3 _p) {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, _p);
            return parentTr == null ? local : parentTr.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 _p) {
            Vector3 p = (parentTr == null ? _p : parentTr.InverseTransformPoint(_p)) - localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public void RotateAround(Vector3 _point, Vector3 _axis, float _angle) {
            Quaternion q = Quaternion.AngleAxis(_angle, _axis);
            position = _point + q * (position - _point);
            rotation = q * rotation;
        }
    }
}
