/*
 * Shows a full-screen help page if the player has not moved 45 seconds after start, then fades it
 * out and destroys its own GameObject. Appear fades transition to 1 and on completion chains into
 * Disappear, which fades back to 0 after a one-second delay and calls Remove. DrawGUI draws the
 * page with transition as its alpha.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/HelpFirst")]
public class HelpFirst : MonoBehaviour {
    public Texture2D page;
    public float transition;
    public KeyCode disappearOnKey = KeyCode.F1;

    private void Awake() {
        GUIManager.OnDrawGUI += DrawGUI;
    }

    private void Start() {
        Invoke("CheckIfNeccesary", 45f);
    }

    private void Update() {
        // Pressed before the page appears, this fades from 0 to 0 and then destroys the object, so
        // the pending 45-second check is cancelled in OnDestroy and never runs.
        if (Input.GetKeyDown(disappearOnKey)) {
            Disappear();
        }
    }

    private void DrawGUI() {
        if (transition > 0) {
            Rect pos = new Rect(0, 0, Screen.width, Screen.height);

            GUI.color = new Color(1, 1, 1, transition);
            GUI.DrawTexture(pos, page, ScaleMode.StretchToFill);
        }
    }

    private void OnDestroy() {
        CancelInvoke();
        GUIManager.OnDrawGUI -= DrawGUI;
    }

    private void CheckIfNeccesary() {
        // If the player has already moved, the object is removed without the page ever showing.
        if (!GameObject.Find("Player").GetComponent<PlayerMove>().haveMoved) {
            Appear();
        } else {
            Remove();
        }
    }

    private void Remove() {
        Destroy(gameObject);
    }

    private void TransitionUpdate(float value) {
        transition = value;
    }


    private void Appear() {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", transition,
            "to", 1,
            "time", 3,
            "onupdate", "TransitionUpdate",
            "oncomplete", "Disappear",
            "easetype", iTween.EaseType.easeInOutSine
        ));
    }

    private void Disappear() {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", transition,
            "to", 0,
            "time", 3,
            "delay", 1,
            "onupdate", "TransitionUpdate",
            "oncomplete", "Remove",
            "easetype", iTween.EaseType.easeInOutSine
        ));


    }

}
