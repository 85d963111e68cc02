using UnityEngine;

[AddComponentMenu("Scripts/gui/DialOption")]
public class DialOption : MonoBehaviour {
	
	DialMain selector;
	public int index; //which texture indx are we using from the icon set.
	public bool selectable= true;

	private bool rolledover;
	private float radius= 0.8f; 	//origin is at {0, 1}.
	
	//the sprites grow or shrink based on rolling over them. these are Scale values.
	private float basesize= 0.4f; //Scale for static, then Scale*1.8f for grow
	
	private Color defaultColor;
	
	// Use this for initialization
	void Start () {
		defaultColor= renderer.material.GetColor("_TintColor");
		renderer.enabled= false;
		
		SetTexture();
	}
	
	void Update() {
		float per= 360f/selector.optionCount; //percent of a circle, golly we need pi!
		// The minus sign runs the options clockwise, and index-2 turns option 0 by two slots.
		float deg= ((index-2) * per)*-1f; //skips a spot (see PlayerGUI for use)
		transform.localPosition= new Vector3(
			Mathf.Cos(deg * Mathf.Deg2Rad),
			Mathf.Sin(deg * Mathf.Deg2Rad),
			-0.1f
			) * radius;
	}
	
	static public DialOption Make(DialMain boss, int index= 0) {
		DialOption opt= Instantiate(boss.optionFab) as DialOption;
		opt.transform.parent= boss.transform;
		opt.selector= boss;
		opt.index= index;
		
		opt.name= "Option"+index;
		
		return opt;
	}
	
	public void OnAppear() {
		renderer.enabled= true;
		transform.localScale= basesize * Vector3.one;
		var appear= defaultColor;
		// Unselectable options still appear, but at alpha 0.1 against 0.5 for selectable ones.
		appear.a= selectable ? 0.5f : 0.1f;
		iTween.ColorTo(gameObject, iTween.Hash(
			"namedcolorvalue", iTween.NamedValueColor._TintColor,
			"time", 0.5f,
			"color", appear,
			"delay", index*0.05f
			));
		
	}
	
	public void OnDisappear() {
		var disappear= renderer.material.GetColor("_TintColor");
		disappear.a= 0;
		iTween.ColorTo(gameObject, iTween.Hash(
			"namedcolorvalue", iTween.NamedValueColor._TintColor,
			"time", 0.5f,
			"color", disappear,
			"delay", index*0.05f
			));
	}

	public void OnSelectionChange() {
		if( selector.selection == index) {
			if( selectable ) {
				iTween.ScaleTo(gameObject, iTween.Hash(
					"time", 0.5f,
					"scale", basesize * 1.8f * Vector3.one,
					"easetype", iTween.EaseType.easeOutExpo
				));
			}
			// Marked as rolled over even if unselectable, so leaving it always runs the shrink
			// path.
			rolledover= true;			
			return;
		}

		
		if( rolledover ) { //if this was being looked at before.
			iTween.ScaleTo(gameObject, iTween.Hash(
				"time", 0.25f,
				"scale", basesize * 1f * Vector3.one,
				"easetype", iTween.EaseType.easeOutSine
			));
			rolledover= false;			
			return;
		}
	}
	
	void SetTexture() {		
		renderer.material= selector.iconSet;
		
		int xTiles= 4;
		int yTiles= 4;
		
		// A 4x4 atlas; x is one column ahead, so index 0 reads column 1 and index 3 wraps to
		// column 0.
		int x= Util.Mod(index+1, xTiles); //plus one skips the default frame.
		// Row is index/4 plus one; index 0 to 3 read row 1, skipping row 0.
		int y= (int)(index / (float)yTiles) +1; //the +1 skips the default frame.
		
		Vector3 trans= Util.getUVs(x, y, xTiles, yTiles);
		
		renderer.material.mainTextureScale= new Vector2(
			1f/xTiles,
			1f/yTiles
		);
	
		renderer.material.mainTextureOffset= new Vector2(trans.x, trans.y);
	}
}
