// Stand-in for the engine's Transform (UnityEngine): a pose in a parent hierarchy. The world pose combines the
// parents' positions and rotations; scale is kept but left out of it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = new Quaternion(0, 0, 0, 1);
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal Transform()
        {
        }

        public Transform parent { get; private set; }
        internal Transform Root => parent == null ? this : parent.Root;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        /// <summary>
        /// Degrees in 0..360; the rotation applies z, then x, then y, as in the engine.
        /// </summary>
        public Vector3 localEulerAngles
        {
            get
            {
                var q = localRotation;
                var x = Math.Asin(Math.Clamp(2.0 * (q.w * q.x - q.y * q.z), -1.0, 1.0));
                var y = Math.Atan2(2.0 * (q.w * q.y + q.x * q.z), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
                var z = Math.Atan2(2.0 * (q.w * q.z + q.x * q.y), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
            set => localRotation = Quaternion.AngleAxis(value.y, Vector3.up) * Quaternion.AngleAxis(value.x, Vector3.right)
                * Quaternion.AngleAxis(value.z, Vector3.forward);
        }

        static float Degrees(double radians) => (float)((radians * 180.0 / Math.PI % 360.0 + 360.0) % 360.0);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Turns about the local axis.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        /// <summary>
        /// When worldPositionStays is true, only position and rotation are restored and localScale
        /// is left as it was. Unity also adjusts localScale to keep the world scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        internal IEnumerable<Transform> Hierarchy() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Hierarchy()));
    }
}
