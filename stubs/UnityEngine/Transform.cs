// Part of the stand-in for the Unity engine: Transform and RectTransform (every object's transform is a RectTransform).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 euler;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get => Quaternion.Euler(euler).eulerAngles; set => euler = value; }
        public Transform parent => _parent;

        Vector3 worldEuler => (_parent is null ? Vector3.zero : _parent.worldEuler) + euler;
        Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Quaternion rotation
        {
            get => Quaternion.Euler(worldEuler);
            set => euler = value.raw - (_parent is null ? Vector3.zero : _parent.worldEuler);
        }

        public Vector3 position
        {
            // World position here adds only the parent's position and scale. Unity's
            // Transform.position also applies the parent's rotation.
            get => _parent is null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent is null) { localPosition = value; return; }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            var g = gameObject;
            Vector3 world = position;
            bool was = g.activeInHierarchy;
            SceneRec scene = g.Scene;
            if (_parent is null) scene?.roots.Remove(g); else _parent.children.Remove(this);
            _parent = p;
            g.scene = null;
            if (p is null) { g.scene = scene; scene?.roots.Add(g); }
            else p.children.Add(this);
            if (worldPositionStays) position = world;
            if (was != g.activeInHierarchy) Engine.Propagate(g, !was);
        }

        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            float yaw = (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI);
            float pitch = (float)(Math.Atan2(-d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI);
            rotation = Quaternion.Euler(pitch, yaw, 0);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            // This stub always uses localPosition's x and y, whatever the anchors. In Unity the
            // two match only when the anchor reference point sits at the parent's pivot.
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        Vector2 size => parent is RectTransform p ? sizeDelta + Vector2.Scale(anchorMax - anchorMin, p.size) : sizeDelta;

        public Rect rect
        {
            get { Vector2 s = size; return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); }
        }
    }
}
