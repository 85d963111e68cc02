/*
 * Collects LineSingle children under this object: BeginLine makes a new one, which adds itself to
 * lines and becomes current. EndLine only lets go of current.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Common/LineGroup")]
public class LineGroup : MonoBehaviour
{
    #region vars for editor
    public bool useWorldSpace = false;
    #endregion

    #region public vars
    /// <summary>
    /// Each line takes the material at its list index modulo this array's length, so a single
    /// material serves any number of lines.
    /// </summary>
    public Material[] materials = new Material[1];
    public LineSingle current;

    public List<LineSingle> lines = new List<LineSingle>();
    #endregion

    #region main unity functions
    void Start()
    {
    }
    #endregion

    #region "what-we-did"
    public void BeginLine()
    {
        current = LineSingle.Make(this);
    }

    public void EndLine()
    {
        current = null;
    }

    public void Clear()
    {
        foreach (var l in lines)
        {
            Destroy(l.gameObject);
        }
        lines.Clear();
    }

    public void Clear(LineSingle line)
    {
        Destroy(line.gameObject);
        lines.Remove(line);
    }
    #endregion
}
