/*
 * Crawls an enemy along nodules toward the root; on reaching the first nodule it scores a goal and
 * stops, and losing its footing makes it fall.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/enemy/EMoveCrawl")]
public class EMoveCrawl : WalkOn
{
    public override void Start()
    {
        // Set before base.Start, which reads rootward to pick the starting end.
        rootward = true;
        turnback = false;
        unbreakable = false;
        base.Start();
    }

    public override void OnContinue()
    {
        if (nCurrent == Overlord.ME.firstNod && rootward)
        {
            GetComponent<Enemy>().Goal();
            Stop();
        }
        else
            base.OnContinue();
    }

    public override void Break()
    {
        base.Break();
        GetComponent<Enemy>().FallDueToLostFooting(); 
    }

    public void MovementDisable()
    {
        enabled = false;
        CancelInvoke();
    }
}
