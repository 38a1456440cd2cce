// Stand-in for the engine's transforms: a hierarchy of local positions and scales, and UI rectangles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] private Transform Parent;
        [NonSerialized] internal readonly List<Transform> Children = new();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => Parent;
            set => SetParent(value);
        }

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        /// <summary>
        /// The product of the scales from the root down to this transform.
        /// </summary>
        public Vector3 lossyScale => Parent == null ? localScale : Vector3.Scale(Parent.lossyScale, localScale);

        /// <summary>
        /// World position: the parent's position plus the parent's scale times the local position, so a
        /// negative x scale mirrors the children.
        /// </summary>
        public Vector3 position
        {
            get => Parent == null ? localPosition : Parent.position + Vector3.Scale(Parent.lossyScale, localPosition);
            set
            {
                if (Parent == null)
                {
                    localPosition = value;
                    return;
                }
                var scale = Parent.lossyScale;
                var offset = value - Parent.position;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            Parent?.Children.Remove(this);
            Parent = newParent;
            newParent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        /// <summary>
        /// Puts another transform in this one's place in the hierarchy.
        /// </summary>
        internal void HandOver(Transform other)
        {
            other.Parent = Parent;
            if (Parent != null)
            {
                Parent.Children[Parent.Children.IndexOf(this)] = other;
            }
            foreach (var child in Children)
            {
                child.Parent = other;
            }
            other.Children.AddRange(Children);
            Children.Clear();
        }
    }

    /// <summary>
    /// A UI rectangle centred on its position; anchoredPosition is the local position.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Bottom left, top left, top right, bottom right, in world space.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var centre = position;
            var scale = lossyScale;
            var halfWidth = Math.Abs(sizeDelta.x * scale.x) / 2;
            var halfHeight = Math.Abs(sizeDelta.y * scale.y) / 2;
            corners[0] = new Vector3(centre.x - halfWidth, centre.y - halfHeight, centre.z);
            corners[1] = new Vector3(centre.x - halfWidth, centre.y + halfHeight, centre.z);
            corners[2] = new Vector3(centre.x + halfWidth, centre.y + halfHeight, centre.z);
            corners[3] = new Vector3(centre.x + halfWidth, centre.y - halfHeight, centre.z);
        }
    }
}
