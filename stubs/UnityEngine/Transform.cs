// Stands in for UnityEngine.Transform: the hierarchy and the local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each world value is recomputed on every read by walking up the parent chain, and SetParent
    /// turns the saved world pose back into local values under the new parent.
    /// </summary>
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionField = Vector3.zero;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 position
        {
            get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
            set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        /// <summary>
        /// Internal here, while Unity exposes lossyScale publicly.
        /// </summary>
        internal Vector3 lossyScale { get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); } }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>
        /// Read-only here, while Unity's parent setter reparents the way SetParent does and keeps
        /// the world pose.
        /// </summary>
        public Transform parent { get { return parentField; } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentField != null)
                    t = t.parentField;
                return t;
            }
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform parent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (parentField != null)
                parentField.children.Remove(this);
            parentField = null;
            if (parent != null)
                Link(parent);
            position = worldPosition;
            rotation = worldRotation;
            Vector3 s = parent == null ? Vector3.one : parent.lossyScale;
            localScaleField = new Vector3(worldScale.x / s.x, worldScale.y / s.y, worldScale.z / s.z);
            gameObject.UpdateState();
        }

        internal void Link(Transform parent)
        {
            parentField = parent;
            parent.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is here, while Unity reorders it among the scene's
            // root objects.
            if (parentField == null)
                return;
            parentField.children.Remove(this);
            parentField.children.Insert(Mathf.Clamp(index, 0, parentField.children.Count), this);
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        /// <summary>
        /// Internal here, while Unity's TransformPoint is public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPositionField + localRotationField * Vector3.Scale(localScaleField, point);
            return parentField == null ? p : parentField.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (parentField == null ? point : parentField.InverseTransformPoint(point)) - localPositionField;
            p = Quaternion.Inverse(localRotationField) * p;
            return new Vector3(p.x / localScaleField.x, p.y / localScaleField.y, p.z / localScaleField.z);
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            Vector3 translation = new Vector3(x, y, z);
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotationField = localRotationField * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }
}
