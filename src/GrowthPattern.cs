/*
 * Gives a newly made Nodule its girth, length ratio, growth vector and start point, based on its
 * parent nodule (panod) and a PatternType. Each case blends the parent's vector toward a new
 * direction, and the blend gets stronger as generation rises toward 7.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class GrowthPattern
{
    public static void Apply(PatternType pattern, Nodule nod)
    {
        //I. Basic type and default rotation per pattern
        float distance = 3f;
        float distMax = distance;
        // sTime is 0 at generation 0 and reaches 1 at generation 7, and InverseLerp clamps it
        // beyond that. Generation 3.5 gives 0.5, so early nodules mostly keep the parent's
        // direction and later ones turn by up to roll.
        float sTime = Mathf.InverseLerp(0, 7, nod.generation);
        float roll = .2f;

        switch(pattern)
        {
        case PatternType.Bonsai:
            nod.girth = Mathf.Max( Mathf.Abs(Mathf.Sin(nod.panod.generation* .1f)) , .5f );

            distMax = nod.panod.vector.magnitude + Mathf.Sin(nod.panod.generation* .15f) + Util.SkewedRnd(0,2,3);
            distMax = Mathf.Clamp(distMax,1,2.5f );

            nod.lRatio = Random.Range(0.5f,0.9f);
            roll = nod.panod.isPotentialFork ? .4f : .2f;
            nod.vector = Vector3.Slerp(nod.panod.vector, Random.onUnitSphere*distMax, roll *sTime);

            break;

        case PatternType.Chaotic:
            nod.girth = 1;
            distance = (Mathf.Abs(Mathf.Sin(nod.generation))*3f)+2f;

            nod.lRatio = 0.9f;
            roll = nod.panod.isPotentialFork ? .8f : .4f;
            nod.vector = Vector3.Slerp(nod.panod.vector, Random.onUnitSphere*distance, roll *sTime);

            break;
        case PatternType.Spiral:
            nod.girth = Mathf.Max( Mathf.Abs(Mathf.Sin(nod.panod.generation* .1f)) , .5f );

            distance = (Mathf.Sin(nod.generation)*2f)+2f;
            distMax = Random.Range(distance*.9f, distance);
            nod.lRatio = Random.Range(0.8f,0.9f);

            //This is unwieldy:
            Vector3 pivot = new Vector3[]{ Vector3.down, Vector3.right, Vector3.back, Vector3.up, Vector3.left, Vector3.forward }
                // The index moves on every 17 units of serial plus generation plus elapsed seconds
                // and cycles through the six axes; for non-negative sums, % 6 keeps it inside the
                // array.
                [(int)((nod.currentSerial +nod.generation +Time.time)/17f) % 6];

            roll = nod.panod.isFork ? .4f : .2f;

            nod.vector = Vector3.Slerp(nod.panod.vector, (Vector3.Cross(nod.panod.vector, pivot) +Random.insideUnitSphere).normalized *distMax, roll *sTime);

            break;
        }

        // The start point lies lRatio of the way from the parent's start to its end; 0.9 places it
        // near the end.
        nod.start = Vector3.Lerp(nod.panod.start, nod.panod.currentEnd, nod.lRatio);
    }
}
