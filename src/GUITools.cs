/*
 * Positions immediate-mode GUI drawing by composing translation and scale matrices onto
 * GUI.matrix, and keeps every previous matrix on a shared stack. FitScreenBegin scales a fixed
 * design-sized canvas uniformly so it fits the screen and centres it. It also sets a flag so that
 * AlignBegin calls made inside it measure against the design canvas instead of raw pixels, and
 * push edge-aligned elements out into the leftover bands. PositionBegin adds a plain offset. Each
 * Begin pushes and its End pops through ToolEnd, so calls must nest in strict last-in, first-out
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITools
{
	/*
	Fits a DESIGN_WIDTH by DESIGN_HEIGHT game space into the current screen.
	Every Begin call must be matched by its End call, which restores the previous GUI matrix.
	*/

	public static bool SCREEN_TALLER { get { return FIT_ASPECT < (DESIGN_WIDTH / DESIGN_HEIGHT); } }
	private static Matrix4x4 FIT_MATRIX;
	private static float DESIGN_WIDTH = 1440;//ideal design width
	private static float DESIGN_HEIGHT = 960;//ideal design height
	/// <summary>
	/// Set only between FitScreenBegin and FitScreenEnd; AlignBegin reads it to choose between
	/// design units and screen pixels.
	/// </summary>
	private static bool DESIGN_SPACE = false; //if true, we're in the design space, ie after flt scr begin

	private static Vector3 FIT_OFFSET = Vector3.zero;
	private static float FIT_SCALE = 1.0f;
	private static float FIT_ASPECT = DESIGN_WIDTH / DESIGN_HEIGHT;
	/// <summary>
	/// One saved matrix per open Begin; ToolEnd pops the last, so an End without a matching Begin
	/// has no matrix to restore.
	/// </summary>
	private static List<Matrix4x4> stack = new List<Matrix4x4>();

	public static Rect GetScreenRect()
	{
		return new Rect(0, 0, DESIGN_WIDTH, DESIGN_HEIGHT);
	}
	private static void ToolEnd()
	{
		GUI.matrix = stack[stack.Count - 1];
		stack.RemoveAt(stack.Count - 1);
	}



	public static void AlignBegin(Rect rect, GUIAlignment alignment)
	{
		//push old one
		stack.Add(GUI.matrix);

		Vector3 pos = Vector3.zero;
		float W = Screen.width;
		float H = Screen.height;
		if (DESIGN_SPACE)
		{
			W = DESIGN_WIDTH;
			H = DESIGN_HEIGHT;
		}

		switch (alignment)
		{
			case GUIAlignment.TopLeft:
				break;
			case GUIAlignment.Top:
				pos.x = W / 2 - rect.width / 2;
				break;
			case GUIAlignment.TopRight:
				pos.x = W - rect.width;
				break;
			case GUIAlignment.MidLeft:
				pos.y = H / 2 - rect.height / 2;
				break;
			case GUIAlignment.Middle:
				pos.x = W / 2 - rect.width / 2;
				pos.y = H / 2 - rect.height / 2;
				break;
			case GUIAlignment.MidRight:
				pos.x = W - rect.width;
				pos.y = H / 2 - rect.height / 2;
				break;
			case GUIAlignment.BottomLeft:
				pos.y = H - rect.height;
				break;
			case GUIAlignment.Bottom:
				pos.x = W / 2 - rect.width / 2;
				pos.y = H - rect.height;
				break;
			case GUIAlignment.BottomRight:
				pos.x = W - rect.width;
				pos.y = H - rect.height;
				break;
		}
		
		// Inside the fitted canvas an edge-aligned element is pushed away from the centre by the
		// band width in design units; for 1024x768 that is 42.67 / 0.711 = 60, so a Bottom element
		// of height 100 moves from y 860 to 920, a Top one from 0 to -60, and a Middle one stays.
		if (DESIGN_SPACE)
		{
			//apply the offsets here, depending on what is the long side
			if (SCREEN_TALLER)
				pos.y += FIT_OFFSET.y/FIT_SCALE * System.Math.Sign(pos.y - (H / 2 - rect.height / 2));
			else
				pos.x += FIT_OFFSET.x/FIT_SCALE * System.Math.Sign(pos.x - (W / 2 - rect.width / 2));
		}

		// User offset
		pos.x += rect.x;
		pos.y += rect.y;
		
		//compound current GUI matrix by new transformation scale & move
		GUI.matrix *= Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one);
	}
	public static void AlignEnd()
	{
		ToolEnd();
	}

	public static void FitScreenBegin()
	{
		DESIGN_SPACE = true;
		//push old one
		stack.Add(GUI.matrix);

		FIT_ASPECT = (float)Screen.width / Screen.height;
		FIT_SCALE = 1.0f;//current scale
		FIT_OFFSET = Vector3.zero;
		//this scaling method works if the ideal, design aspect ratio is taller than the current screen
		if (SCREEN_TALLER)
		{
			// Width-limited case: 1024x768 has aspect 1.33, below 1.5, giving a scale of 0.711, a
			// canvas height of 682.7 and a band of 42.7 pixels above and below.
			FIT_SCALE = Screen.width / DESIGN_WIDTH;
			FIT_OFFSET.y += (Screen.height - DESIGN_HEIGHT * FIT_SCALE) * 0.5f;
		}
		// else scale down to fit screen height
		else
		{
			// Height-limited case: 1920x1080 gives a scale of 1.125, a canvas width of 1620 and a
			// band of 150 pixels left and right.
			FIT_SCALE = Screen.height / DESIGN_HEIGHT;
			FIT_OFFSET.x += (Screen.width - DESIGN_WIDTH * FIT_SCALE) * 0.5f;
		}

		//create a custom matrix that moves everything into the present width & height
		FIT_MATRIX = Matrix4x4.TRS(FIT_OFFSET, Quaternion.identity, Vector3.one * FIT_SCALE);

		//use it
		GUI.matrix *= FIT_MATRIX;
	}
	public static void FitScreenEnd()
	{
		DESIGN_SPACE = false;
		ToolEnd();
	}

	public static void PositionBegin(float x, float y)
	{
		//push old one
		stack.Add(GUI.matrix);
		Vector3 translation = new Vector3(x, y, 0);
		GUI.matrix *= Matrix4x4.TRS(translation, Quaternion.identity, Vector3.one);
	}
	public static void PositionEnd()
	{
		ToolEnd();
	}


}
