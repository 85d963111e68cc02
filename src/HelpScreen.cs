/*
 * Pages through full-screen help images drawn over a dimmed backdrop. The first Help press opens
 * at page 0, each further press advances one page, and pressing past the last page or pressing
 * Escape closes it. Enact tweens transition toward 1 or 0 over half an unscaled second, and
 * DrawGUI uses it as alpha.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/HelpScreen")]
public class HelpScreen : MonoBehaviour {
    public bool isOn;

    public Texture2D backdrop;

    public float transition;

    public string toggleBtn = "Help";

    /// <summary>
    /// A value equal to pages.Length means no page; DrawGUI draws nothing then.
    /// </summary>
    public int pageIndex = 4;

    public Texture2D[] pages = new Texture2D[4];

    private void Awake() {
        GUIManager.OnDrawGUI += DrawGUI;
    }

    private void Update() {
		if (Input.GetButtonDown(toggleBtn)) {
			Toggle();
		}

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Off();
        }
    }

    private void DrawGUI() {
        if (transition > 0 && pageIndex != pages.Length) {
            Rect pos = new Rect(0, 0, Screen.width, Screen.height);

            // The backdrop is dimmer than the page: at transition 0.5 it gets alpha 0.15 against
            // the page's 0.5.
            GUI.color = new Color(1, 1, 1, transition * transition * 0.6f);
            GUI.DrawTexture(pos, backdrop);

            GUI.color = new Color(1, 1, 1, transition);
            GUI.DrawTexture(pos, pages[pageIndex], ScaleMode.StretchToFill);
        }
    }

    private void OnDestroy() {
        GUIManager.OnDrawGUI -= DrawGUI;
    }

	/// <summary>
	/// Turn screen On/Off. Doesn't interfere with game timescale.
	/// </summary>
	public void On() {
        isOn = true;
        pageIndex = 0;
        Enact();
	}

	public void Off() {
        isOn = false;
        // Keeping a real page index lets the fade-out draw the last page, even when Escape closes
        // from an earlier one.
        pageIndex = pages.Length - 1;
        Enact();
	}

	/// <summary>
	/// Toggle screen on or off, depending on screen condition.
	/// </summary>
	public void Toggle() {
        if (!isOn) {
            On();
            return;
        }

        pageIndex += 1;
        // With four pages, successive presses give 0, 1, 2, 3 and then 4, which equals
        // pages.Length and closes the screen.
        pageIndex = pageIndex % (pages.Length + 1);

        if (pageIndex == pages.Length) { Off(); }

        Enact();
	}

    #region transition

    private void TransitionUpdate(float value) {
        transition = value;
    }

    private void Enact() {
        if (isOn) {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", transition,
                "to", 1,
                "time", 0.5f,
                "onupdate", "TransitionUpdate",
                "easetype", iTween.EaseType.easeInOutSine,
                "ignoretimescale", true
            ));
        } else {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", transition,
                "to", 0,
                "time", 0.5f,
                "onupdate", "TransitionUpdate",
                "easetype", iTween.EaseType.easeInOutSine,
                "ignoretimescale", true
            ));
        }
    }

    #endregion
}
