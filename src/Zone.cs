/*
 * Tracks which objects are inside a trigger sphere attached to a host: Make creates a child with a
 * trigger SphereCollider, trigger events add or remove objects in contains after layer and tag
 * filtering, and the onenter, onstay and onexit callbacks fire for tracked objects. A one-second
 * Cleanup drops entries whose objects were destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/level/Zone")]
public class Zone : MonoBehaviour
{
    private SphereCollider coll;

    public string tagMask = string.Empty;
    public LayerMask layerMask = ~0;
    public List<GameObject> contains = new List<GameObject>();

    public Callback<Collider> onenter;
    public Callback<Collider> onexit;
    public Callback<Collider> onstay;

    private GameObject host { get { return transform.parent.gameObject; } }

    public float radius
    {
        // Works only for zones built by Make, which assigns coll.
        get { return coll.radius; }
        set { coll.radius = value; }
    }

    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Zone");
        transform.position = host.transform.position;
        transform.localScale = Vector3.one;
        InvokeRepeating("Cleanup", 1f, 1f);
    }

    void OnTriggerStay(Collider other)
    {
        if (onstay != null)
        {
            // Objects seen in a stay event without a recorded enter are added here, without
            // calling onenter.
            if (contains.Contains(other.gameObject))
                onstay(other);
            else
                this.Add(other);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (Add(other))
        {
            if (onenter != null)
                onenter(other);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (!contains.Remove(other.gameObject))
            return;

        if (onexit != null)
            onexit(other);
    }

    public static Zone Make(GameObject host)
    {
        GameObject go = new GameObject("Zone")
        {
            transform =
            {
                parent = host.transform
            }
        };
        Zone zone = go.AddComponent<Zone>();
        zone.coll = go.AddComponent<SphereCollider>();
        zone.coll.isTrigger = true;
        return zone;
    }

    bool Add(Collider other)
    {
        // A mask of -1, the default ~0, accepts every layer; otherwise the object's layer bit must
        // be set, for layer 8 the bit 256.
        if (layerMask.value != -1 && (layerMask.value & (1 << other.gameObject.layer)) == 0)
            return false;

        // An empty tagMask accepts any tag.
        if (tagMask.Length > 0 && tagMask != other.tag)
            return false;

        contains.Add(other.gameObject);
        return true;
    }

    void Cleanup()
    {
        contains = contains.FindAll(go => go != null);
    }
}
