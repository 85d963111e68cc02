/*
 * Holds one polyline for a LineRenderer and updates it every frame. Update shifts the line by
 * moveVelocity, extends it by growVelocity, and drops the oldest points while their summed
 * magnitudes exceed maxSumMagnitude. It then copies the visible points to the renderer. Make or
 * Init must run first, since Init links the line to its LineGroup and takes its material from
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Common/LineSingle")]
public class LineSingle : MonoBehaviour
{
    #region private vars
    private int index;
    private int _displayLength=0;
    #endregion

    #region public vars
    public List<Vector3> points = new List<Vector3>();

    public Vector3 moveVelocity = Vector3.zero;
    public Vector3 growVelocity = Vector3.zero;
    public float maxSumMagnitude = Mathf.Infinity;

    public float thickness = 1;

    public LineGroup boss;
    #endregion

    #region computed properties
    /// <summary>
    /// Number of leading points that get drawn. Each non-hidden AddPoint sets it to the full count,
    /// so points added hidden after that are kept but not drawn.
    /// </summary>
    int displayLength
    {
        get { return _displayLength; }
        set
        {
            _displayLength = value;
        }
    }
    public Vector3 lastPoint
    {
        get
        {
            if (points.Count > 0)
                return points[points.Count - 1];
            else
                return Vector3.zero;
        }
    }
    /// <summary>
    /// Adds up each point's distance from the origin, not the segment lengths; for example, points
    /// (3,4,0) and (0,5,0) give 5 + 5 = 10.
    /// </summary>
    public float sumMagnitude
    {
        get
        {
            float sum = 0;
            foreach (var p in points)
            {
                sum += p.magnitude;
            }

            return sum;
        }
    }
    #endregion

    #region creation
    public static LineSingle Make(LineGroup pBoss)
    {
        var go = new GameObject();
        go.AddComponent<LineRenderer>();
        var line = go.AddComponent<LineSingle>();
        line.Init(pBoss);

        return line;
    }

    public void Init(LineGroup pBoss)
    {
        boss = pBoss;
        boss.lines.Add(this);
        // Read right after Add, so it equals the count minus one. It picks the material by
        // wrapping and becomes the GameObject's name.
        index = boss.lines.IndexOf(this);
        renderer.material = boss.materials[index % boss.materials.Length];
        gameObject.transform.parent = boss.transform;
        gameObject.name = (index).ToString();

        LineRenderer r = renderer as LineRenderer;
        r.useWorldSpace = boss.useWorldSpace;
    }
    #endregion

    #region object-specific adding, etc
    public void AddPoint(Vector3 point, bool hidden = false)
    {
        points.Add(point);
        //visible state is true by default, set to false for non-renderable lines
        if (!hidden) 
            displayLength = points.Count;
    }

    public void RemovePoint(int index)
    {
        points.RemoveAt(index);
    }
    #endregion

    #region methods that change all the points
    // -------------------------------------------------------------------
    //will always push back the head or pop the tail
    public void Grow(Vector3 point)
    {
        // Offsets from the last point, or from the origin when the list is empty.
        AddPoint(lastPoint + point);
    }

    public void Grow()
    {
        Grow(growVelocity);
    }

    public void Advance(Vector3 point)
    {
        // Growing from the last point before dropping the first keeps the count unchanged: an
        // empty line stays empty, and a single point moves on from where it was.
        Grow(point);
        RemovePoint(0);
    }

    public void Advance()
    {
        Advance(moveVelocity);
    }
    #endregion

    #region main unity functions
    public void Update()
    {
        if (moveVelocity != Vector3.zero)
            Advance();

        if (growVelocity != Vector3.zero)
            Grow();

        while (sumMagnitude > maxSumMagnitude)
            RemovePoint(0);

        LineRenderer me = renderer as LineRenderer;

        // Only the first displayLength points are drawn. With 5 points and displayLength 3, the
        // line has 3 vertices and the 2 hidden points get none.
        int len = Mathf.Min(points.Count, displayLength);
        me.SetVertexCount(len);
        me.SetWidth(thickness, thickness);
        for (int i = 0; i < len; i++)
            me.SetPosition(i, points[i]);
    }
    #endregion
}
