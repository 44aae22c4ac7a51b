// Stand-in for UnityEngine's rendering and animation side (Camera, Canvas, RectTransform, Material, Sprite, Animator): plain members
// the mod calls, with the rect maths of UI layout and a pinhole camera; nothing is drawn or animated. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object { }

    public class Sprite : Object { }

    public class Camera : Behaviour
    {
        // The first enabled camera of a live active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.StandInAll)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c && c.enabled) return c;
                }
                return null;
            }
        }

        // A 1920x1080 screen seen through a 60° vertical field of view: x, y in pixels from the bottom left;
        // z = depth in front of the camera (negative behind).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = transform.InverseTransformPoint(position);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            float f = 540f / (float)Math.Tan(30f * Mathf.Deg2Rad);
            return new Vector3(960f + l.x * f / z, 540f + l.y * f / z, l.z);
        }
    }

    public class Canvas : Behaviour
    {
        // The outermost canvas above this one (itself when none).
        public Canvas rootCanvas
        {
            get
            {
                Canvas raiz = this;
                for (Transform t = transform ? transform.parent : null; t; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c) raiz = c;
                }
                return raiz;
            }
        }
    }

    // UI layout: localPosition holds the truth; anchoredPosition is measured from the anchor point in the parent's rect.
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => _anchorMin; set { Vector2 a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => _anchorMax; set { Vector2 a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get => _pivot; set { Vector2 a = anchoredPosition; _pivot = value; anchoredPosition = a; } }

        Rect Pai => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        Vector2 Ancora
        {
            get
            {
                Rect p = Pai;
                return new Vector2(p.x + p.width * (_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x),
                                   p.y + p.height * (_anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 l = localPosition; Vector2 a = Ancora; return new Vector2(l.x - a.x, l.y - a.y); }
            set { Vector2 a = Ancora; localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Rect p = Pai;
                float w = p.width * (_anchorMax.x - _anchorMin.x) + sizeDelta.x, h = p.height * (_anchorMax.y - _anchorMin.y) + sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - sizeDelta.x * _pivot.x, a.y - sizeDelta.y * _pivot.y); }
            set
            {
                Vector2 o = offsetMin, a = anchoredPosition, d = new Vector2(value.x - o.x, value.y - o.y);
                sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
                anchoredPosition = new Vector2(a.x + d.x * (1f - _pivot.x), a.y + d.y * (1f - _pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + sizeDelta.x * (1f - _pivot.x), a.y + sizeDelta.y * (1f - _pivot.y)); }
            set
            {
                Vector2 o = offsetMax, a = anchoredPosition, d = new Vector2(value.x - o.x, value.y - o.y);
                sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
                anchoredPosition = new Vector2(a.x + d.x * _pivot.x, a.y + d.y * _pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = Pai;
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - p.width * (_anchorMax.x - _anchorMin.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - p.height * (_anchorMax.y - _anchorMin.y));
        }

        // Bottom left, top left, top right, bottom right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }

    public enum AnimatorUpdateMode { Normal }

    public class Animator : Behaviour
    {
        // Parameters kept per instance; not copied by Instantiate (a copied animator starts with its defaults, as in Unity).
        [NonSerialized] readonly Dictionary<string, bool> _params = new Dictionary<string, bool>();

        public AnimatorUpdateMode updateMode { get; set; }
        public bool GetBool(string name) => _params.TryGetValue(name, out bool v) && v;
        public void SetBool(string name, bool value) => _params[name] = value;
        public void SetTrigger(string name) => _params[name] = true;
        public void ResetTrigger(string name) => _params[name] = false;
    }
}
