using UnityEngine;

/// <summary>
/// simple dropdown menu that can be accessed during game runtime
/// </summary>
[AddComponentMenu("Scripts/gui/PauseMenu")]
public class PauseMenu : MonoBehaviour {

    public KeyCode pauseKey = KeyCode.Escape;
    public GUISkin skin;
    public Texture2D edgeTexture;
    public Texture2D overlayTexture;
    public float transition;
    public float edge;
    public float overlay;

    public bool isPaused { get { return Overlord.ME.isPaused; } }

    float realdelta;

    void Awake() {
        // Unsubscribed in OnDestroy, so a destroyed menu isn't called by GUIManager.
        GUIManager.OnDrawGUI += DrawGUI;
    }

    void Start() {
        // this is simply to make sure the timescale isn't at 0
        Time.timeScale = 1;
    }

    void Update() {
        realdelta = Time.realtimeSinceStartup - realdelta;
        // No toggling once the level has concluded, so the end-of-level state can't be paused or
        // resumed.
        if (Input.GetKeyDown(pauseKey) && !Overlord.ME.levelConcluded) {
            Toggle();
        }
    }

    void DrawGUI() {

        // set the skin so the rest of the ui is rendered in a somewhat pretty way
        GUI.skin = skin;
        GUI.depth = 5;

        GUI.color = new Color(1, 1, 1, overlay);
        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.GetStyle("Flekk"));

        GUI.color = Color.white;

        // Skips the layout entirely when fully closed. The overlay box above still draws, but at
        // alpha 0.
        if (transition > 0) {

            // start a new horizontal group that contains the dropdown
            GUILayout.BeginHorizontal();

            // slide the menu in from the left according to the transition
            GUILayout.Space(-Screen.width * (1 - transition));

            // start a new vertical group containing the meat of the menu
            GUILayout.BeginVertical();

            // slide the menu down slightly
            GUILayout.Space(Screen.height * 0.25f);

            // start a horizontal group for the first row of buttons
            GUILayout.BeginHorizontal();

            // move the first row of buttons a little to the right
            GUILayout.Space(30);
            if (GameSession.ME.quitAppEnabled && GUILayout.Button("Desktop")) {
                GameSession.ME.QuitApp();
            }

            GUILayout.Box(" | ", skin.GetStyle("Separator"));

            if (GUILayout.Button("Main Menu")) {
                GameSession.ME.MainMenu();
            }

            GUILayout.Box(" | ", skin.GetStyle("Separator"));
            if (GUILayout.Button("Restart Level")) {
                GameSession.ME.RestartLevel();
            }

            GUILayout.Box(" | ", skin.GetStyle("Separator"));
            if (GUILayout.Button("Resume")) {
                Toggle();
            }

            GUILayout.EndHorizontal();

            // space for settings
            GUILayout.Space(60);

            GUILayout.BeginHorizontal();

            GUILayout.Space(40);


            GUILayout.Label("master volume");
            // The slider writes into both the saved preference and the live listener volume in the
            // same frame.
            AudioListener.volume = GameSession.ME.userprefs.volumeMaster = GUILayout.HorizontalSlider(GameSession.ME.userprefs.volumeMaster, 0f, 1f);

            GUILayout.Label("music volume");
            GameSession.ME.userprefs.volumeMusic = GUILayout.HorizontalSlider(GameSession.ME.userprefs.volumeMusic, 0f, 1f);

            GUILayout.EndHorizontal();


            GUILayout.Space(80);

            // some cheats etc.
            if (GameSession.ME.cheatsEnabled) {
                GUILayout.BeginHorizontal();

                if (GUILayout.Button("Edit Rules", skin.GetStyle("DebugBtn"))) {
                    RuleEditor.ME.Toggle();
                }

                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();

            GUILayout.EndHorizontal();

            GUI.color = Color.white;

        }

    }

    private void OnDestroy() {
        GUIManager.OnDrawGUI -= DrawGUI;
    }

    public void Toggle() {
        // The branch follows the shared pause state, so a pause made by something else is resumed
        // here.
        if (isPaused) {
            Resume();
        } else {
            Pause();
        }
    }

    public void Pause() {
        GMessenger.Broadcast(GameEvent.Pause, this.gameObject);
        Enact();

    }

    public void Resume() {
        GMessenger.Broadcast(GameEvent.UnPause, this.gameObject);
        Enact();
    }

    /// <summary>
    /// Called by iTween with values from 0 to 1. The overlay caps at 75% opacity, so a transition
    /// of 0.5 gives an overlay of 0.375.
    /// </summary>
    void TransitionUpdate(float value) {
        transition = value;
        edge = transition;
        overlay = transition * 0.75f;
    }


    /// <summary>
    /// Must run after the Pause/UnPause broadcast, since it reads isPaused from Overlord, which is
    /// expected to have flipped by then.
    /// </summary>
    void Enact() {
        // updates screen mode based on new state
        if (isPaused) {
            Screen.lockCursor = false;
            Screen.showCursor = true;
            Time.timeScale = 0;

            // Tweens from the current transition, not from 0 or 1, so toggling mid-slide reverses
            // smoothly without a jump. "ignoretimescale" is required because timeScale was just
            // set to 0 and a scaled tween would never advance.
            iTween.ValueTo(gameObject, iTween.Hash("from", transition, "to", 1, "time", .5f, "onupdate", "TransitionUpdate", "easetype", iTween.EaseType.easeInOutSine, "ignoretimescale", true));
        } else {
            Screen.lockCursor = true;
            Screen.showCursor = false;
            Time.timeScale = 1;

            // Same as the pause tween: it starts from wherever the slide currently is, so a quick
            // re-toggle reverses without snapping.
            iTween.ValueTo(gameObject, iTween.Hash("from", transition, "to", 0, "time", .5f, "onupdate", "TransitionUpdate", "easetype", iTween.EaseType.easeInOutSine, "ignoretimescale", true));
        }
    }
}
