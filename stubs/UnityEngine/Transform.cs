// Stand-in for the Unity engine: Transform (hierarchy with local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 _localPosition;
        [SerializeField] internal Quaternion _localRotation = Quaternion.identity;
        [SerializeField] internal Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = ReferenceEquals(_parent, null) ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(_parent, null) ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = ReferenceEquals(_parent, null) ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return ReferenceEquals(_parent, null) ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>
        /// Unity builds this matrix from the world position, rotation and scale, but this stub
        /// ignores them.
        /// </summary>
        public Matrix4x4 localToWorldMatrix
        {
            get { return new Matrix4x4(); }
        }

        /// <summary>
        /// Unity gives the inverse of localToWorldMatrix here, but this stub ignores the transform
        /// entirely.
        /// </summary>
        public Matrix4x4 worldToLocalMatrix
        {
            get { return new Matrix4x4(); }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return ReferenceEquals(_parent, null) ? local : _parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = ReferenceEquals(_parent, null) ? p : _parent.InverseTransformPoint(p);
            return Vector3.Divide(Quaternion.Inverse(_localRotation) * (local - _localPosition), _localScale);
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            _localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        // Setting the parent keeps the world position, rotation and scale (Unity's behaviour).
        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (ReferenceEquals(value, _parent))
                {
                    return;
                }
                for (Transform t = value; !ReferenceEquals(t, null); t = t._parent)
                {
                    if (t == this)
                    {
                        Debug.LogError("Cannot make " + name + " a child of itself");
                        return;
                    }
                }
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (!ReferenceEquals(_parent, null))
                {
                    _parent._children.Remove(this);
                }
                _parent = value;
                if (!ReferenceEquals(_parent, null))
                {
                    _parent._children.Add(this);
                }
                position = p;
                rotation = r;
                _localScale = ReferenceEquals(_parent, null) ? s : Vector3.Divide(s, _parent.lossyScale);
                Engine.RefreshTree(gameObject);
            }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t._parent, null))
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public void DetachChildren()
        {
            foreach (Transform child in _children.ToArray())
            {
                child.parent = null;
            }
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t._children.Find(c => c.name == part);
                if (ReferenceEquals(t, null))
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToArray().GetEnumerator();
        }
    }
}
