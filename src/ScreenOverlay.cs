/*
 * Draws five full-screen textures through GUIManager.OnDrawGUI, each at the alpha held in a public
 * field set by other code. FadeOutAll tweens the shared value all from 1 to 0, and each step caps
 * every overlay alpha at it. The first instance becomes the singleton.
 */
using UnityEngine;

[AddComponentMenu("Scripts/ScreenOverlay")]
public class ScreenOverlay : MonoBehaviour
{
	private static ScreenOverlay _ME;
	public static ScreenOverlay ME { get { return _ME; } }
	
	public Texture2D whiteTx, blackTx,
	zoomTx, kickTx, dangerTx;
	public float white, black,
	zoom, kick, danger, all;

    void Awake() {
        // A duplicate destroys itself before subscribing, so only the first instance draws.
        if (_ME) { Debug.LogWarning("ScreenOverlay Singleton already has an instance"); Destroy(gameObject); return; }
        _ME = this;
        GUIManager.OnDrawGUI += DrawGUI;
    }
	
	#region GUI drawing
	void DrawGUI()
	{
		useGUILayout = false;
		
		Rect cover = new Rect(0,0,Screen.width, Screen.height);
		
		// The draw order is white, black, danger, kick, zoom, and later textures cover earlier
		// ones.
		GUI.color = new Color(1,1,1,white);
		GUI.DrawTexture(cover, whiteTx, ScaleMode.StretchToFill);
			
		GUI.color = new Color(1,1,1,black);
		GUI.DrawTexture(cover, blackTx, ScaleMode.StretchToFill);
		
		GUI.color = new Color(1,1,1,danger);
		GUI.DrawTexture(cover, dangerTx, ScaleMode.StretchToFill);
		
		GUI.color = new Color(1,1,1,kick);
		GUI.DrawTexture(cover, kickTx, ScaleMode.StretchToFill);
		
		GUI.color = new Color(1,1,1,zoom);
		GUI.DrawTexture(cover, zoomTx, ScaleMode.StretchToFill);
		
		// The color is reset so later GUI drawing is not tinted.
		GUI.color = Color.white;
	}
    void OnDestroy()
    {
        GUIManager.OnDrawGUI -= DrawGUI;
    }
	#endregion 
	
	public void FadeOutAll(float time = 1)
	{
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1, "to", 0, 
            "time", time, 
            "onupdate", "FadeUpdate", 
            "easetype", iTween.EaseType.easeInOutSine
            ));
    }

    private void FadeUpdate(float value)
    {
        all = value;

        // Min only lowers values: an overlay at 0.3 stays at 0.3 until all drops below it, and any
        // alpha raised during the fade is pulled back down on the next update.
        white = Mathf.Min(white, all);
        black = Mathf.Min(black, all);
        zoom = Mathf.Min(zoom, all);
        kick = Mathf.Min(kick, all);
        danger = Mathf.Min(danger, all);
    }
}
