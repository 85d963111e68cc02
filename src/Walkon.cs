/*
 * Moves a walker along the current nodule on a randomized spline: each OnContinue calls Plot to
 * place control points on the nodule surface and smooth them with Util.GetSplineVertices, then
 * NextSegment steps movetarget through the vertices on a timer while Update damps the position
 * toward it. Control points run from the nodule's end toward its start when rootward and the other
 * way otherwise, and each new path begins at the last vertex of the previous one.
 */
using System.Collections.Generic;
using UnityEngine;

public class WalkOn : NodWalker
{
    public Vector3[] path = new Vector3[0];

    Vector3 movetarget;
    Vector3 velocity = new Vector3();
    public int cpsPerNod = 6;
    public int segsPerCp = 3;
    public int segmentIndex = 0;
    public float angVar = 30f;
    private float angle = 0f;
    private float idleTime = 0f;

    private float lratio = 1;

    private Vector3 closestPointOnNodVector
    {
        get { return ClosestPointOnLine(nCurrent.start, nCurrent.end, transform.position); }
    }
    private Vector3 nodspaceUp
    {
        get { return transform.position - closestPointOnNodVector; }
    }

    public override void Start()
    {
        transform.position = (rootward) ? nCurrent.end : nCurrent.currentEnd;
        movetarget = transform.position;
        angle = Random.Range(0, 360);
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        // The smooth time is stepTime divided among the path's vertices.
        transform.position = Vector3.SmoothDamp(transform.position, movetarget, ref velocity, stepTime / path.Length);
        if (velocity.magnitude < 0.01f)
            return;
        if (nCurrent)
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(velocity, nodspaceUp), 0.2f);
    }

    public override void OnContinue()
    {
        Plot();
        // Spreads the path's vertices over stepTime - idleTime seconds; the first call runs at
        // once.
        InvokeRepeating("NextSegment", 0, (stepTime - idleTime) / path.Length);
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        for (int i = 1; i < path.Length; i++) {
            Debug.DrawLine(path[i - 1], path[i], Color.red);
        }
        if (nCurrent) {
            Debug.DrawLine(closestPointOnNodVector, closestPointOnNodVector + nodspaceUp, Color.green);
        }
    }

    void NextSegment()
    {
        // Increments before reading, so the first target after a Plot is path[1] and the last is
        // the final vertex.
        segmentIndex++;
        if (segmentIndex >= path.Length)
        {
            CancelInvoke("NextSegment");
            return;
        }
        movetarget = path[segmentIndex];
    }

    void Plot()
    {
        List<Vector3> keypath = new List<Vector3>();
        if (path.Length > 0)
            keypath.Add(path[path.Length - 1]);
        float l;
        for (int cp = 0; cp < cpsPerNod; cp++)
        {
            // Each control point turns by up to angVar either way, so every path varies.
            angle += Random.Range(-angVar, angVar);
            // With 6 points, rootward gives l = lratio * 1, 5/6 … 1/6, and outward gives lratio *
            // 0, 1/6 … 5/6.
            l = (rootward) ?
                lratio * ((1 - (float)cp / cpsPerNod)) :
                lratio * ((0 + (float)cp / cpsPerNod));
            keypath.Add(nCurrent.GetSurfacePoint(l, angle, 0));
        }

        Vector3[] vectors = new Vector3[keypath.Count];
        keypath.CopyTo(vectors);
        path = Util.GetSplineVertices(vectors, segsPerCp);
        segmentIndex = 0;

        // Read after the path is built, so the nodule's ratio applies from the next Plot on.
        lratio = nCurrent.lRatio;
    }

    Vector3 ClosestPointOnLine(Vector3 start, Vector3 end, Vector3 point) {
        Vector3 startPointVector = end - start;
        Vector3 anyPointPointVector = point - start;
        startPointVector.Normalize();
        // Projects onto the infinite line through start and end, so the result is not clamped to
        // the segment.
        return start + Vector3.Project(anyPointPointVector, startPointVector);
    }
}
