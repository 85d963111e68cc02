/*
 * Runs the end-of-level screen: a blinking "Press SPACE" prompt beside VICTORY or DEFEAT, then a
 * panel of level statistics with MAIN MENU and RESTART buttons. Advance steps phase from 0 to 1 to
 * 2, and each step starts an iTween that feeds t0to1 or t1to2 through a callback. DrawGUI, hooked
 * onto GUIManager.OnDrawGUI, reads those values as fade and slide amounts. Entering phase 2 copies
 * Overlord's level record, pauses the game, broadcasts Pause and eases Time.timeScale down, while
 * the tweens ignore the time scale so they keep their pace.
 */
using UnityEngine;
using System;
using System.Linq;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/gui/ConclusionMenu")]
public class ConclusionMenu : MonoBehaviour {
    /// <summary>
    /// Singleton reference; Awake keeps the first instance and destroys the GameObject of any later
    /// one.
    /// </summary>
    public static ConclusionMenu ME;
    public GUISkin skin;

    // 0 = hidden
    // 1 = transition in
    // 2 = transition out
    public int phase = 0;

    /// <summary>
    /// Set only when the phase-2 tween finishes, so the Escape press that advanced from phase 1
    /// cannot also jump straight to the main menu in the same frame.
    /// </summary>
    private bool escToMainEnabled;

    public Texture2D overlayTexture;

    // [0,1] for tween
    private float t0to1;
    private float t1to2;

    /// <summary>
    /// Counts rows within one DrawGUI pass; DrawRecordRow uses it as the exponent of its slide
    /// offset.
    /// </summary>
    private int currentRecordRow = 0;

    private bool slowmo;
    private float timevel;

    private LevelRecord _rec;
    private string _timeString;

    public bool isPaused { get { return Overlord.ME.isPaused; } }

    private void Awake() {
        if (ME) {
            Destroy(gameObject);
        } else {
            ME = this;
        }

        GUIManager.OnDrawGUI += DrawGUI;
    }

    private void Update() {
        // Only phase 1 listens for keys here; in phase 2 input goes through the buttons and the
        // Escape check in DrawGUI.
        if (phase == 1) {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Escape))
                Advance();
        }

        if (slowmo) {
            Time.timeScale = Mathf.SmoothDamp(Time.timeScale, 0.1f, ref timevel, 5f);
        }
    }

    private void DrawGUI() {
        GUI.skin = skin;
		GUI.depth = 4;
        // The backdrop alpha is 0.8 times t1to2 squared, so it stays faint early: at t1to2 = 0.5
        // it is 0.2, reaching 0.8 at 1.
        GUI.color = new Color(1, 1, 1, 0.8f * t1to2 * t1to2);
        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.GetStyle("Flekk"));
        GUI.color = Color.white;
        // Overlay
        GUI.color = new Color(1, 1, 1, t0to1 * t0to1);
        if (phase > 0) {
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

            GUILayout.Space(Screen.height * 0.1f);

            GUILayout.BeginHorizontal();
            // Saved so the blinking alpha applied to the prompt does not carry over to the result
            // label.
            Color guiColor = GUI.color;

            if (phase == 1) {
                // Multiplying by the absolute sine of time makes the prompt fade out and back in
                // every pi seconds.
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a * Mathf.Abs(Mathf.Sin(Time.time)));
                GUILayout.FlexibleSpace();
                GUILayout.Label("Press SPACE", skin.GetStyle("ContinueMessage"));
            } else {
                if (escToMainEnabled && Input.GetKeyDown(KeyCode.Escape)) {
                    GameSession.ME.MainMenu();
                }

                // Phase1to2 also unlocks the cursor, so the buttons below can be clicked.
                Screen.showCursor = true;

                if (GUILayout.Button("< MAIN MENU")) {
                    GameSession.ME.MainMenu();
                }
                if (GUILayout.Button("RESTART")) {
                    GameSession.ME.RestartLevel();
                }
            }

            GUI.color = guiColor;

            if (Overlord.ME.levelVictory) {
                GUILayout.Label("VICTORY", skin.GetStyle("ResultMsg"));
            } else {
                GUILayout.Label("DEFEAT", skin.GetStyle("ResultMsg"));
            }
            GUILayout.EndHorizontal();

            if (phase > 1) {
                GUILayout.FlexibleSpace();

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.BeginVertical();

                currentRecordRow = 0;

                DrawRecordRow("TIME:", _timeString, "");
                DrawRecordRow("KILLS:", _rec.enemiesSlain.ToString(), "tiny screams");
                DrawRecordRow("JUICE PRODUCED:", _rec.producedJuice.ToString(), "pints");
                DrawRecordRow("BIGGEST SIZE:", _rec.peakTreeSize.ToString(), "elbows");
                DrawRecordRow("MOST BUGS AT ONCE:", _rec.peakEnemyCount.ToString(), "invaders");
                // peakInfection is treated as a fraction; 0.374 shows as 37.
                DrawRecordRow("WORST INFECTION:", Mathf.Round(_rec.peakInfection * 100).ToString(), "%");

                GUILayout.EndVertical();
                GUILayout.Space(Screen.width * 0.2f);
                GUILayout.EndHorizontal();

                GUILayout.FlexibleSpace();

                GUILayout.Space(30);
            }

            GUILayout.FlexibleSpace();

            GUILayout.EndArea();
        }
    }

    private void OnDestroy() {
        GUIManager.OnDrawGUI -= DrawGUI;
    }

    public void Advance() {
        phase += 1;
        switch (phase) {
            case 1:
                Phase0to1();
                break;
            case 2:
                // The record and its time string are captured once here, before phase 2 starts
                // drawing the rows that read them.
                _rec = Overlord.ME.levelRecord;
                // Formats the time as minutes:seconds. Example: 125.4 gives "2:05" and 119.6 gives
                // "1:59", since the seconds are floored.
                _timeString = string.Format("{0:0}:{1:00}", Mathf.Floor(_rec.time / 60), Mathf.Floor(_rec.time % 60));
                Phase1to2();
                SlowMo();
                Overlord.ME.isPaused = true;
                GMessenger.Broadcast<GameObject>(GameEvent.Pause, this.gameObject);
                break;
            // Later calls still raise phase, and DrawGUI treats any phase above 1 like phase 2.
            default:
                break;
        }
    }

    /// <summary>
    /// Each row is pushed right by Screen.width times (1 minus t1to2 raised to the row number), so
    /// lower rows trail: at t1to2 = 0.5 the first row sits half a screen right and the sixth about
    /// 98 percent; all reach 0 when t1to2 is 1.
    /// </summary>
    private void DrawRecordRow(string label, string value, string unitname) {
        currentRecordRow += 1;
		GUITools.PositionBegin(Screen.width * (1 - Mathf.Pow(t1to2, currentRecordRow)) , 0);
        GUILayout.BeginHorizontal();
        GUILayout.Label(label);
        GUILayout.Label(value.ToString(), skin.GetStyle("RecordValue"));
        GUILayout.Label(unitname.ToString(), skin.GetStyle("UnitName"));
        GUILayout.EndHorizontal();
        GUITools.PositionEnd();

    }

    /// <summary>
    /// iTween calls this and the callbacks below by the names given in the tween hashes, so
    /// renaming one silently stops its updates.
    /// </summary>
    private void TransitionUpdate0to1(float value) {
        t0to1 = value;
    }

    private void TransitionUpdate1to2(float value) {
        t1to2 = value;
    }

    private void TransitionComplete1to2() {
        escToMainEnabled = true;
    }

    private void TransitionUpdateSlowMo(float value) {
        Time.timeScale = value;
    }

    private void Phase0to1() {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", t0to1,
            "to", 1,
            "time", 5,
            "onupdate", "TransitionUpdate0to1",
            "easetype", iTween.EaseType.easeInOutSine,
            "ignoretimescale", true
        ));
    }

    private void Phase1to2() {
        Screen.lockCursor = false;
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", t1to2,
            "to", 1,
            "time", 3,
            "onupdate", "TransitionUpdate1to2",
            "oncomplete", "TransitionComplete1to2",
            "easetype", iTween.EaseType.easeInOutSine,
            "ignoretimescale", true
        ));
    }

    /// <summary>
    /// Eases Time.timeScale to 0.2 over 5 seconds; ignoretimescale keeps the tween from slowing
    /// itself down as it lowers the scale.
    /// </summary>
    private void SlowMo() {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", Time.timeScale,
            "to", 0.2f,
            "time", 5,
            "onupdate", "TransitionUpdateSlowMo",
            "easetype", iTween.EaseType.easeInOutSine,
            "ignoretimescale", true
        ));
    }
}
