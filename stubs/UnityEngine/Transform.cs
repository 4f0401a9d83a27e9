// Stand-in for the Unity engine's Transform (UnityEngine): a pose in a hierarchy, without scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        Quaternion m_LocalRotation = Quaternion.identity;

        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent { get => m_Parent; set => SetParent(value); }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            m_Parent?.children.Remove(this);
            m_Parent = newParent;
            m_Parent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 position
        {
            // Parent scale plays no part here, unlike Unity, where a parent's scale also stretches
            // the local offset; InverseTransformPoint below likewise leaves scale out.
            get => m_Parent is null ? localPosition : m_Parent.position + m_Parent.rotation * localPosition;
            set => localPosition = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent is null ? value.normalized : Quaternion.Inverse(m_Parent.rotation) * value.normalized;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>A direct child by name, or a path "a/b"; inactive children too.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current is null) return null;
            }
            return current;
        }

        public Transform GetChild(int index) => children[index];
        public Transform root => m_Parent is null ? this : m_Parent.root;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }
}
