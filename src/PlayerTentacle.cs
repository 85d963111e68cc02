/*
 * Defines two player projectiles that chase an enemy or a fixed point and damage enemies they
 * touch. Bullet is a homing sprite whose turn rate grows with age. It destroys itself on its first
 * hit or after two seconds. Tentacle grows by appending positions to a path drawn by a
 * LineRenderer, curling around a random axis while steering harder toward the target as it ages.
 * On a hit or at the end of its lifespan it retracts, removing points each frame until it destroys
 * itself. ShootAt sets the start, velocity and aim. An enemy target overrides the aim point each
 * frame until it falls, after which the last point is kept.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public Enemy target;
    float power = 0.2f;
    Vector3 velocity, tPos;
    /// <summary>
    /// The maximum speed is rolled per instance, between 5 and 8.
    /// </summary>
    float bearing = 10, speedmax = Random.Range(5.0f, 8.0f);
    float startTime;
    float lifespan = 2.0f;

    Sprite sprite;

    float lifeRatio { get { return (Time.time - startTime) / lifespan; } }


    void Start()
    {
        name = "Bullet";

        Vector4 uv = Util.getUVs(4, 1, 8, 8);
        sprite = SpriteParticle.MAN_ADD.AddSprite(gameObject, 0.5f, 0.5f, new Vector2(uv.x, uv.y), new Vector2(uv.z, uv.w));

        SphereCollider sc = gameObject.AddComponent<SphereCollider>();
        sc.isTrigger = true;
        sc.radius = 0.1f;
        sc.center = Vector3.zero;

        startTime = Time.time;
        Invoke("TimeOut", lifespan);
    }

    void OnTriggerEnter(Collider other)
    {
        Enemy e = other.GetComponent<Enemy>();
        // Only the enemy's own collider counts, so other colliders on an enemy object do not
        // trigger a hit.
        if (e && e.collider == other)
        {
            e.Hit(power);
            // The integer range -5..4 gives a pitch between 0.5 and 1.4.
            AudioManager.Play(AClips.ME.bulletHit, transform.position, 1, 1 + Random.Range(-5, 5) * 0.1f);

            SpriteParticle sprp = SpriteParticle.Launch(transform.position, SpriteType.Add, Util.getUVs(3, 2, 8, 8), false, true);
            if (sprp)
            {
                sprp.color = Color.yellow;
                sprp.size = 0.4f;
                sprp.grow = 4;
                sprp.growacc = -2;
                sprp.lifeSpan = 0.5f;
            }

            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (target)
        {
            // The jitter is rerolled each frame, so bullets wobble around the target.
            tPos = target.transform.position + Random.insideUnitSphere;
            if (target.fallen) target = null;
        }

        // The turn rate is sqrt(lifeRatio)×10 rad/s. At birth the bullet flies straight, and at
        // one second (ratio 0.5) it turns about 7.1 rad/s. Speed changes by at most speedmax per
        // second.
        velocity = Vector3.RotateTowards(velocity,
            (tPos - transform.position).normalized * speedmax,
            Mathf.Sqrt(lifeRatio) * bearing * Time.deltaTime,
            speedmax * Time.deltaTime
            );

        transform.position += velocity * Time.deltaTime;

        Color col = light.color;
        // Alpha reaches 0 exactly when the timeout fires.
        col.a = 1 - lifeRatio;
        sprite.SetColor(col);
    }

    void OnDestroy()
    {
        sprite.manager.RemoveSprite(sprite);
    }

    public void ShootAt(Enemy targetEnemy, Vector3 startAt, Vector3 initialVelocity)
    {
        target = targetEnemy;
        transform.position = startAt;
        velocity = initialVelocity;
    }

    public void ShootAt(Vector3 targetPosition, Vector3 startAt, Vector3 initialVelocity)
    {
        this.tPos = targetPosition;
        transform.position = startAt;
        velocity = initialVelocity;
    }

    void TimeOut()
    {
        Destroy(gameObject);
    }
}


public class Tentacle : MonoBehaviour
{
    public Enemy target;
    float power = 1f;
    Vector3 velocity, tPos;
    float startTime;
    LineRenderer line;
    /// <summary>
    /// Every growth step is stored here. The path is both the drawn line and the length that is
    /// retracted.
    /// </summary>
    List<Vector3> path = new List<Vector3>();
    float speedmax = 0.1f, steer = 8, deviation = 2.0f;
    Vector3 deviationAxis;
    public float lifespan = 5.0f;

    float lifeRatio { get { return (Time.time - startTime) / lifespan; } }
    bool ungrow;
    int ungrowSpeed = 4;

    void Start()
    {
        name = "Tentacle";
        // A LineRenderer must already be on the object.
        line = gameObject.GetComponent<LineRenderer>();

        SphereCollider sc = gameObject.AddComponent<SphereCollider>();
        sc.isTrigger = true;
        sc.radius = 0.2f;

        startTime = Time.time;
        deviationAxis = Random.onUnitSphere;
        Invoke("TimeOut", lifespan);
    }

    void OnTriggerEnter(Collider other)
    {
        Enemy e = other.GetComponent<Enemy>();
        if (e && e.collider == other)
        {
            e.Hit(power);
            AudioManager.Play(AClips.ME.tendrilHit, transform, 1, 1 + Random.Range(-5, 5) * 0.1f);

            SpriteParticle sprp = SpriteParticle.Launch(transform.position, SpriteType.Add, Util.getUVs(3, 2, 8, 8), false, true);
            if (sprp)
            {
                sprp.color = Color.yellow;
                sprp.size = 0.5f;
                sprp.grow = 2;
                sprp.growacc = -1;
                sprp.lifeSpan = 0.5f;
            }

            Reverse();
        }
    }

    void Update()
    {
        // Movement below is added per frame, not scaled by deltaTime, so this check is what stops
        // growth while paused.
        if (Time.timeScale > 0)
        {
            if (!ungrow)
            {
                if (target)
                {
                    tPos = target.transform.position;
                    if (target.fallen) target = null;
                }

                // This bends velocity toward its cross product with a fixed random axis, making
                // the tentacle curl.
                velocity = Vector3.Slerp(velocity, Vector3.Cross(velocity, deviationAxis), deviation * Time.deltaTime);
                // Steering weight grows with age, from 0 at birth to 8·dt at the end of the
                // lifespan.
                velocity = Vector3.Slerp(velocity, Vector3.ClampMagnitude(tPos - transform.position, speedmax), Time.deltaTime * steer * lifeRatio);

                transform.position += velocity;
                path.Add(transform.position);
            }
            else
            {
                // Four points are removed per frame, so a 100-point path is gone in about 24
                // frames.
                if (path.Count <= ungrowSpeed)
                {
                    Destroy(gameObject);
                    return;
                }
                else
                {
                    path.RemoveRange(path.Count - ungrowSpeed, ungrowSpeed);
                }
		    }

            line.SetVertexCount(path.Count);
            for (int i = 0; i < path.Count; i++)
            {
                line.SetPosition(i, path[i]);
            }

            SphereCollider sc = collider as SphereCollider;
            sc.center = Vector3.zero;
        }
    }

    void OnDestroy()
    {
    }

    public void ShootAt(Enemy targetEnemy, Vector3 startAt, Vector3 initialVelocity)
    {
        target = targetEnemy;
        transform.position = startAt;
        velocity = initialVelocity;
    }

    public void ShootAt(Vector3 targetPosition, Vector3 startAt, Vector3 initialVelocity)
    {
        this.tPos = targetPosition;
        transform.position = startAt;
        velocity = initialVelocity;
    }

    void TimeOut()
    {
        Reverse();
    }

    void Reverse()
    {
        ungrow = true;
        // Disabling the collider keeps a retracting tentacle from hitting again. A later TimeOut
        // only sets the same flags again.
        collider.enabled = false;
    }
}
