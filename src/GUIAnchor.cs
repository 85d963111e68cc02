/*
 * Registers each anchor in a static list from Start until it is destroyed. An anchor is found by
 * its GameObject name, and its world position is turned into a top-left-origin screen point for
 * GUI drawing.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/gui/GUIAnchor")]
public class GUIAnchor : MonoBehaviour
{
    public static List<GUIAnchor> ALL = new List<GUIAnchor>();

    public Camera guicam;

    public Vector3 screenpoint
    {
        get
        {
            Vector3 sp = guicam.WorldToScreenPoint(transform.position);
            // WorldToScreenPoint measures y from the bottom, so this flips it to match GUI
            // coordinates.
            sp.y = Screen.height - sp.y;

            return sp;
        }

    }

    void Start()
    {
        ALL.Add(this);

        if (guicam == null)
            guicam = GameObject.Find("GUICamera").camera;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawIcon(transform.position, "gizmos_guianchor_select.png");
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "gizmos_guianchor.png");
    }

    void OnDestroy()
    {
        ALL.Remove(this);
    }

    public static GUIAnchor GetAnchor(string anchorID)
    {
        // Returns the first registered anchor with that name, or null when none matches.
        return ALL.Find(delegate(GUIAnchor anchor) { return anchor.name == anchorID; });
    }

    public static Vector3 GetScreenPoint(string anchorID)
    {
        return GetAnchor(anchorID).screenpoint;
    }
}
