/*
 * Replacement for the SpriteManager plug-in (billboard sprites drawn in batches by a shared
 * manager), written from the game's calls only. The manager keeps its sprites, and each sprite
 * holds its size, colour and billboard rotation.
 * Nothing is drawn: the stand-in renderer draws nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// Named by RangeIndicator's using directive; the types themselves live in the global namespace.
namespace SpriteSystem { }

public class Sprite {
	public SpriteManager manager;
	public float width, height;
	public Color color = Color.white;
	/// <summary>Rotation of a billboarded sprite about the view axis.</summary>
	public float bbRotation;

	public void SetSizeXY(float width, float height) {
		this.width = width;
		this.height = height;
	}

	public void SetColor(Color color) {
		this.color = color;
	}
}

public class SpriteManager : MonoBehaviour {

	readonly List<Sprite> sprites = new List<Sprite>();

	public Sprite AddSprite(GameObject client, float width, float height, Vector2 lowerLeftUV, Vector2 uvDimensions,
			bool billboarded = false) {
		Sprite s = new Sprite();
		s.manager = this;
		s.SetSizeXY(width, height);
		sprites.Add(s);
		return s;
	}

	public void RemoveSprite(Sprite sprite) {
		sprites.Remove(sprite);
	}
}
