/*
 * Spawns an expanding shockwave that hits enemies. Start registers an additive sprite, creates a
 * zone of radius 0, and tweens a value from 0 to 1 over six seconds with an exponential ease-out.
 * Each tween update widens the zone, lowers the hit power and fades the sprite. Enemies entering
 * the zone take the current power, and each hit weakens the rest of the blast. When the tween
 * completes the object is destroyed, and OnDestroy removes the sprite.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/projectiles/Blast")]
public class Blast : MonoBehaviour
{
    float radiMax = 6, powerMax = 5, power;
    public Zone zone;

    Sprite sprite;
    float lifeRatio { get { return (Time.time - startTime) / lifespan; } }

    float lifespan;
    float startTime;

    void Start()
    {
        name = "Blast";

        Vector4 uv = Util.getUVs(1, 1, 8, 8);
        sprite = SpriteParticle.MAN_ADD.AddSprite(gameObject, 0.5f, 0.5f, new Vector2(uv.x, uv.y), new Vector2(uv.z, uv.w));

        startTime = Time.time;
        lifespan = 6;

        // These are reset here so every blast starts from full reach and strength.
        powerMax = 5; radiMax = 6;
        zone = Zone.Make(gameObject);
        zone.radius = 0;
        zone.onenter = OnEnterZone;

        iTween.ValueTo(gameObject, iTween.Hash(
            "time", lifespan,
            "from", 0f, "to", 1f,
            "easetype", iTween.EaseType.easeOutExpo,
            "onupdate", "VtoUpdate",
            "oncomplete", "Die"
            ));
    }

    void OnEnterZone(Collider other)
    {
        Enemy e = other.GetComponent<Enemy>();
        if (e && e.collider == other)
        {
            e.Hit(power);
            // The blast weakens with each hit. An enemy with resist 50 lowers powerMax by 0.5,
            // which scales the power on every later update.
            powerMax -= e.resist * 0.01f;

            SpriteParticle sprp = SpriteParticle.Launch(e.transform.position, SpriteType.Add, Util.getUVs(3, 2, 8, 8), false, true);
            if (sprp)
            {
                sprp.color = Color.yellow;
                sprp.size = 1;
                sprp.grow = 4;
                sprp.growacc = -2;
                sprp.lifeSpan = 0.5f;
            }
        }
    }

    void OnDestroy()
    {
        sprite.manager.RemoveSprite(sprite);
    }

    public void ShootAt(Vector3 startAt)
    {
        transform.position = startAt;
    }

    void VtoUpdate(float value)
    {
        // With the defaults, a tween value of 0.5 gives radius 3 and power 2.5.
        zone.radius = value * radiMax;
        power = (1 - value) * powerMax;

        Color col = Color.white;
        // Alpha falls quadratically, so at a value of 0.5 it is still 0.75.
        col.a = 1 - value * value;
        sprite.SetColor(col);


        sprite.SetSizeXY(zone.radius * 6, zone.radius * 6);
    }

    void Die()
    {
        Destroy(gameObject);
    }
}
