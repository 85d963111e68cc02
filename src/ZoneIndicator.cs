/*
 * Shows a spinning sprite circle for a sphere collider: Make parents it to the collider at its
 * center and sets radius, Start creates the sprite at that size, and the radius and alpha setters
 * update the sprite once it exists.
 */
using UnityEngine;

[AddComponentMenu("Scripts/ZoneIndicator")]
public class ZoneIndicator : MonoBehaviour
{
    private Sprite sprite;

    private float _radius;
    public float radius
    {
        get { return _radius; }
        set {
            _radius = value;
            // Before Start the sprite does not exist yet, so only the stored value changes.
            if (sprite != null)
                sprite.SetSizeXY(_radius, _radius);
        }
    }

    private float _alpha;
    public float alpha
    {
        get { return _alpha; }
        set {
            _alpha = value;
            if (sprite != null)
                sprite.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b, _alpha * 0.4f));
        }
    }

	void Start()
    {
        name = "ZoneIndicator";
        Vector4 uvs = Util.getUVs(4, 4, 4, 4);
        sprite = SpriteParticle.MAN_MUL.AddSprite(gameObject, _radius, _radius, new Vector2(uvs.x, uvs.y), new Vector2(uvs.z, uvs.w), true);
	}

    void Update()
    {
        sprite.bbRotation += 0.1f;
    }

    void OnDestroy()
    {
        // Removes the sprite from the manager that holds it.
        if (sprite != null)
            sprite.manager.RemoveSprite(sprite);
    }

    public static ZoneIndicator Make(SphereCollider hostcollider)
    {
        GameObject go = new GameObject("ZoneIndicator");
        go.transform.parent = hostcollider.transform;
        ZoneIndicator _this = go.AddComponent<ZoneIndicator>();
        _this.transform.localPosition = hostcollider.center;
        // Set before Start creates the sprite, which then takes this size.
        _this.radius = hostcollider.radius;
        return _this;
    }
}
