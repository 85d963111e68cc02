/*
 * Hides the system pointer and draws cursorImg at the mouse during GUIManager's draw event.
 * Nothing is drawn while the cursor is locked, and one instance is kept across scene loads.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/CustomCursor")]
public class CustomCursor : MonoBehaviour
{

    public bool cursorEnabled = true;
    public Texture2D cursorImg;
    public Rect cursorRect = new Rect(0, 0, 32, 32);

    //primary components

    public static CustomCursor ME;

    void Awake()
    {
        GUIManager.OnDrawGUI += DrawGUI;
    }

    void Start()
    {
        if (ME)
            Destroy(gameObject);
        else
            ME = this;
        DontDestroyOnLoad(gameObject);
    }
    
    void DrawGUI()
    {
        GUI.depth = 999;
        useGUILayout = false;

        cursorEnabled = !Screen.lockCursor;	
        Screen.showCursor = false;
        
        if (cursorEnabled)
        {
            // Mouse y counts up from the bottom while GUI y counts down, so it is flipped against
            // the screen height.
            GUITools.PositionBegin(Input.mousePosition.x,Screen.height - Input.mousePosition.y);
            GUI.DrawTexture(cursorRect, cursorImg);
            GUITools.FitScreenEnd();
        }
    }

    void OnDestroy()
    {
        GUIManager.OnDrawGUI -= DrawGUI;
    }
}
