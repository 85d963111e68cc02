/*
 * Draws a spinning round sprite that shows a fruit's range; RangedFruit sets its diameter and
 * alpha every frame.
 */
using UnityEngine;
using SpriteSystem;

[AddComponentMenu("Scripts/level/tree/fruit/RangeIndicator")]
public class RangeIndicator : MonoBehaviour {
	private Sprite sprite;
	
	private float _diameter;
	public float diameter {
		get { return _diameter; }
		// The setter stores the value even before Start has created the sprite, and the value
		// reaches the sprite only when it is set again after that.
		set {
			_diameter = value;
			if (sprite != null) sprite.SetSizeXY(_diameter, _diameter);
			
		}
	}		
	
	private float _alpha;
	public float alpha {
		get { return _alpha; }
		set {
			_alpha = value;
			if (sprite !=null)
				sprite.SetColor( new Color(sprite.color.r, sprite.color.g, sprite.color.b,_alpha * 0.4f));
		}
	}
	
	void Start () {
		
		var uvs = Util.getUVs(4, 4, 4,4);
		
		sprite = SpriteParticle.MAN_MUL.AddSprite(gameObject, 1, 1,
			new Vector2(uvs.x, uvs.y),
			new Vector2(uvs.z, uvs.w),
			true
			);
	}
	
	void Update () {
		// The spin advances per frame, not per second.
		sprite.bbRotation += 0.1f;
	}
	
	void OnDestroy () {
		if (sprite != null)
			sprite.manager.RemoveSprite (sprite);
	}
}
