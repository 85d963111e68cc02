/*
 * Floats a scanner widget in the GUI camera's space next to the FSocket the player is targeting,
 * showing its energy and cooldown on a ConCounterMain. Update reads PlayerTarget.hitTarget each
 * frame and sets inUse, whose setter reacts only to changes by scaling the widget up with Appear
 * or down with Disappear. Victory or defeat stops further appearances.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/ScanFruit")]
public class ScanFruit : MonoBehaviour {
    private float _size = 1;

    private bool appearAllow = true;

    private bool _inUse;

    public bool inUse {
        get { return _inUse; }
        set {
            if (_inUse != value) {
                _inUse = value;
                if (value) {
                    Appear();
                } else {
                    Disappear();
                }
            }
        }
    }

    private float basesize;

    private float size {
        get {
            return _size;
        }
        set {
            _size = value;
            transform.localScale = Vector3.one * value;
        }
    }

    private Camera cam;
    private Camera guicam;
    private PlayerTarget ptarg;

    private ConCounterMain counter;


    void Start() {
        cam = Camera.main;
        guicam = GameObject.Find("GUICamera").camera;

        ptarg = GameObject.Find("Player").GetComponent<PlayerTarget>();

        counter = transform.Find("Counter").GetComponent<ConCounterMain>();

        
        // Read before size is set to 0, which would otherwise overwrite the scale; the widget
        // starts hidden.
        basesize = transform.localScale.x;
        size = 0;

        GMessenger.AddListener<GameObject>(GameEvent.Victory, OnVictory);
        GMessenger.AddListener<GameObject>(GameEvent.Defeat, OnDefeat);
    }

    void Update() {
        if (ptarg.hitTarget) {
            FSocket ss = ptarg.hitTarget.GetComponent<FSocket>();

            if (ss) {
                inUse = true;
                // The widget sits over a point 1.5 units out from the socket along its vector.
                transform.position = WorldToGuiPoint(ss.transform.position + ss.GetVector().normalized * 1.5f);

                // The float cast keeps the division fractional when both fields are whole numbers,
                // so 3 of 4 gives 0.75.
                counter.prime = (float)ss.energy / ss.maxEnergy;

                // Clamped at 0 once recharged: cooldown 2 of 4 gives threshold 1.5 and background
                // alpha 0.5, a ready socket gives 1 and 1.
                float rechargeTime = Mathf.Max(0, ss.cooldown / ss.actionCooldown);
                counter.threshold = 1 + 1 * rechargeTime;
                counter.bgalpha = 1 - rechargeTime;
            } else {
                inUse = false;
            }
        } else {
            inUse = false;
        }
    }

    private void OnVictory(GameObject dispatcher) {
        appearAllow = false;
    }

    private void OnDefeat(GameObject dispatcher) {
        appearAllow = false;
    }



    private void Appear() {
        if (appearAllow) {
            // Stops a running shrink so it cannot fight the grow, which starts after a half-second
            // delay.
            iTween.Stop(gameObject, "ScaleTo");
            iTween.ScaleTo(gameObject, iTween.Hash(
                "scale", Vector3.one * basesize,
                "time", 0.5f,
                "delay", 0.5f
            ));
            // A fresh random tilt each time, in whole degrees from -30 to 59 on x and y.
            iTween.RotateTo(gameObject, iTween.Hash(
                "rotation", new Vector3(Random.Range(-30, 60), Random.Range(-30, 60), 0),
                "time", 9,
                "delay", 0.5f,
                "easetype", iTween.EaseType.easeInOutSine
            ));
        }
    }

    /// <summary>
    /// Ignores appearAllow, so the widget can still hide after the level ends.
    /// </summary>
    private void Disappear() {
        iTween.Stop(gameObject, "ScaleTo");
        iTween.ScaleTo(gameObject, Vector3.one * 0, 0.5f);
    }

    private Vector3 WorldToGuiPoint(Vector3 position) {
        // The viewport z, the point's distance from the main camera, is reused as the distance in
        // front of the GUI camera.
        return guicam.ViewportToWorldPoint(cam.WorldToViewportPoint(position));
    }
}
