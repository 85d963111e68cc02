/*
 * Moves an enemy in a wandering orbit: Update swings an offset vector around a random axis and
 * eases the object toward a drifting focus point plus that offset. Three self-rescheduling Invoke
 * loops started in Start drive the choices: Plot picks a new focus near a close nodule, Buzz
 * re-rolls axis, spin speed, orbit radius and follow speed, and FleaBagging tries to attach the
 * enemy to a nearby FleaBag. While a fleabag is set, the focus tracks that bag and Buzz picks a
 * faster, tighter orbit sized to its sphere collider.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/level/enemy/EMoveBuzz")]
public class EMoveBuzz : MonoBehaviour
{
    public float replotTime = 5f;
    public float restRatio = 0.5f;
    
    public Vector3 focus;
    Vector3 focusNext;

    public float radius = 1f;
    float radiusNext = 1;

    Vector3 axis;
    float rotspeed = 30;
    Vector3 rV = Vector3.up * 3;
    public float followspeed = 1f;

    public FleaBag fleabag;
    int rndNodFidelity = 10;
    float fleabagMaxDistance = 10f;

    void Start()
    {
        focus = transform.position;
        Plot();
        Buzz();
        FleaBagging();
    }

    void Update()
    {
        radius = Mathf.SmoothStep(radius, radiusNext, Time.deltaTime);
        // Turning by deltaTime * rotspeed degrees gives rotspeed degrees per second; the normalize
        // below then rescales the offset to the current radius.
        rV = Quaternion.AngleAxis(Time.deltaTime * rotspeed, axis) * rV;
        rV = rV.normalized * radius;
        if (fleabag)
            focusNext = fleabag.transform.position;
        focus = Vector3.Lerp(focus, focusNext, Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, focus + rV, Time.deltaTime * followspeed);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = (fleabag) ? Color.red : Color.yellow;
        Gizmos.DrawSphere(focus, 0.1f);
        Gizmos.DrawLine(focus, focus + rV);
        Gizmos.DrawCube(focus + rV, Vector3.one * 0.1f);
    }

    void OnDestroy()
    {

    }

    public void MovementDisable()
    {
        if (fleabag)
            fleabag.Remove(this);
        CancelInvoke();
        enabled = false;
    }

    private void FleaBagging()
    {
        if (fleabag)
            fleabag.Remove(this);
        // Three times in four the enemy searches for a bag; otherwise it stays unattached until
        // the next attempt 5 to 14 seconds later, as the integer Random.Range excludes 15.
        if (Random.value < 0.75f)
        {
            FleaBag buzzy = null;
            foreach (Enemy enem in Overlord.ME.enemyAll)
            {
                buzzy = enem.GetComponent<FleaBag>();
                if (buzzy && buzzy != fleabag && Vector3.Distance(buzzy.transform.position, transform.position) < fleabagMaxDistance && buzzy.Add(this))
                    break;
            }
        }
        Invoke("FleaBagging", Random.Range(5, 15));
    }

    private void Plot()
    {
        // Rescheduled before the fleabag check so the loop keeps running while attached; with the
        // defaults the period is 5 + 0.5 * 5 = 7.5 seconds.
        Invoke("Plot", replotTime + restRatio * replotTime);
        if (fleabag)
            return;
        focusNext = RndNodNear().GetSurfacePoint(Random.value, Random.Range(0, 360), 0);
    }

    private void Buzz()
    {
        axis = Random.onUnitSphere;
        rotspeed = (fleabag) ? Random.Range(120, 240) : Random.Range(30, 120);
        radiusNext = (fleabag) ? fleabag.GetComponent<SphereCollider>().radius : Random.Range(1f, 3f);
        followspeed = (fleabag) ? 4 : 2;
        Invoke("Buzz", Random.Range(1f, 3f));
    }

    Nodule RndNodNear()
    {
        List<Nodule> list = new List<Nodule>(Overlord.ME.nodAll);
        list.Sort(CompareByDistance);
        // Picks at random among the rndNodFidelity nearest nodules, or among all of them when
        // fewer exist; with 4 nodules the index is 0 to 3.
        return list[Random.Range(0, Mathf.Min(rndNodFidelity, list.Count))];
    }

    private int CompareByDistance(Vector3 posA, Vector3 posB)
    {
        float distA = Vector3.Distance(transform.position, posA);
        float distB = Vector3.Distance(transform.position, posB);
        if (distA > distB)
            return 1;
        if (distA < distB)
            return -1;
        return 0;
    }

    private int CompareByDistance(Nodule nodA, Nodule nodB)
    {
        return CompareByDistance(nodA.currentMiddle, nodB.currentMiddle);
    }

    private int CompareByDistance(FSocket socketA, FSocket socketB)
    {
        return CompareByDistance(socketA.transform.position, socketB.transform.position);
    }
}
