/*
 * Saves a PNG of what the deepest camera shows, at the current screen size, when the hotkey is
 * pressed or TakeHiResShot is called. Either one sets a flag that LateUpdate handles and clears
 * after writing the file.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour {
	public KeyCode hotKey=KeyCode.F8;
	public Camera[] cameras=new Camera[0];
	public int resWidth = 2550; 
    public int resHeight = 3300;
    bool takeHiResShot = false;

    public static string GetDocumentFolder()
    {
        string documentsPath = System.IO.Path.Combine(Application.dataPath, "Documents");
        documentsPath = documentsPath.Substring(0, documentsPath.LastIndexOf('/'));

        return System.IO.Path.Combine(documentsPath, "Documents");
    }

    public static string ScreenShotName(int width, int height) {
        return string.Format("{0}/screen_{1}x{2}_{3}.png", 
                             GetDocumentFolder(),
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") );
    }

	void Start() {
		if (cameras.Length == 0) {
			cameras=new Camera[1];
			cameras[0]=Camera.main;
		}
	}
	
	public void TakeHiResShot()
	{
		takeHiResShot = true;
	}
	
	void LateUpdate() {
		// The |= keeps a request made through TakeHiResShot even in a frame where the key is not
		// pressed.
		takeHiResShot |= Input.GetKeyDown(hotKey);		
		if (takeHiResShot)
		{
			resWidth = Screen.width;
			resHeight = Screen.height;
			
			// Starts from the first entry and keeps the camera with the highest depth, which is
			// the one drawn last.
			Camera cam = cameras[0];
			for(int i=0; i<cameras.Length; i++) { 
				if(cam.depth < cameras[i].depth) {
					cam = cameras[i];
				}
			}
			
    		// Renders that camera once into a texture with a 24-bit depth buffer and makes it
    		// active so ReadPixels copies it. It is detached and destroyed before the PNG is
    		// encoded.
    		RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
    		cam.targetTexture = rt;
    		Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
    		cam.Render();
    		RenderTexture.active = rt;
    		screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
    		cam.targetTexture = null;
    		RenderTexture.active = null;
    		Destroy(rt);
    		byte[] bytes = screenShot.EncodeToPNG();
    		Destroy(screenShot);
    		string filename = ScreenShotName(resWidth, resHeight);
    		System.IO.File.WriteAllBytes(filename, bytes);
    		Debug.Log(string.Format("Took screenshot to: {0}", filename));
    		takeHiResShot = false;
		}
	}
}
