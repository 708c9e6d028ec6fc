// Stand-in for Vectrosity's VectorLine (a line-drawing library): the line keeps its points (the caller's own
// List<Vector2> or List<Vector3>, shared as in the library), colour, segment colours, width, type, joins, texture and
// state, and owns a GameObject with a RectTransform, a child of the library's own "VectorCanvas" (made with the first
// line, as the library does); Draw/Draw3D draw nothing. MakeArc fills the points with an arc.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }

    public enum Joins { Fill, Weld, None }

    public class VectorLine
    {
        static GameObject s_Canvas;
        readonly GameObject m_GameObject;
        readonly List<Color32> m_SegmentColors = new List<Color32>();
        bool m_Active = true;

        public List<Vector2> points2 { get; private set; }
        public List<Vector3> points3 { get; private set; }
        public Color32 color { get; set; } = new Color32(255, 255, 255, 255);
        public float lineWidth { get; set; }
        public LineType lineType { get; private set; }
        public Joins joins { get; set; }
        public Texture texture { get; set; }
        public bool continuousTexture { get; set; }
        public bool useViewportCoords { get; set; }
        public bool alignOddWidthToPixels { get; set; }
        public bool collider { get; set; }
        public RectTransform rectTransform => m_GameObject.transform as RectTransform;
        /// <summary>Stand-in hook: the object set by SetMask (the line's GameObject is parented under it).</summary>
        public GameObject mask { get; private set; }
        /// <summary>Stand-in hook: how many times Draw or Draw3D was called (nothing is drawn).</summary>
        public int drawCount { get; private set; }

        public bool active
        {
            get => m_Active;
            set { m_Active = value; if (m_GameObject) m_GameObject.SetActive(value); }
        }

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType)
            : this(name, width, lineType, Joins.None, null) { points3 = points ?? new List<Vector3>(); }

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType, Joins joins = Joins.None)
            : this(name, width, lineType, joins, null) { points2 = points ?? new List<Vector2>(); }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
            : this(name, width, lineType, joins, texture) { points2 = points ?? new List<Vector2>(); }

        VectorLine(string name, float width, LineType lineType, Joins joins, Texture texture)
        {
            m_GameObject = new GameObject(name ?? "Line", typeof(RectTransform));
            if (s_Canvas == null) s_Canvas = new GameObject("VectorCanvas", typeof(RectTransform), typeof(Canvas));
            m_GameObject.transform.SetParent(s_Canvas.transform, false);
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            this.texture = texture;
        }

        /// <summary>Makes a 2D line through the given points with the given colour and draws it.</summary>
        public static VectorLine SetLine(Color color, params Vector2[] points)
        {
            var line = new VectorLine("Line", new List<Vector2>(points ?? Array.Empty<Vector2>()), 1f, LineType.Continuous);
            line.color = color;
            line.Draw();
            return line;
        }

        /// <summary>Destroys the line's GameObject and clears the reference.</summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            if (line.m_GameObject) UnityEngine.Object.Destroy(line.m_GameObject);
            line = null;
        }

        public void SetColor(Color32 color)
        {
            this.color = color;
            m_SegmentColors.Clear();
        }

        public void SetColors(List<Color32> colors)
        {
            m_SegmentColors.Clear();
            if (colors != null) m_SegmentColors.AddRange(colors);
        }

        public void SetMask(GameObject maskObject)
        {
            mask = maskObject;
            if (maskObject) m_GameObject.transform.SetParent(maskObject.transform, false);
        }

        /// <summary>
        /// Replaces the 2D points with an elliptical arc around origin from startDegrees to endDegrees (0 = up, clockwise),
        /// keeping the current number of points (or, for a fresh line, the list's capacity).
        /// </summary>
        public void MakeArc(Vector2 origin, float xRadius, float yRadius, float startDegrees, float endDegrees)
        {
            if (points2 == null) throw new InvalidOperationException("MakeArc needs a 2D line");
            int count = points2.Count > 1 ? points2.Count : Math.Max(points2.Capacity, 2);
            int segments = count - 1;
            points2.Clear();
            for (int i = 0; i <= segments; i++)
            {
                float rad = (startDegrees + (endDegrees - startDegrees) * i / segments) * Mathf.Deg2Rad;
                points2.Add(new Vector2(origin.x + Mathf.Sin(rad) * xRadius, origin.y + Mathf.Cos(rad) * yRadius));
            }
        }

        public void Draw() { drawCount++; }

        public void Draw3D() { drawCount++; }
    }
}
