/*
 * Draws the in-game HUD text: energy cap, energy and nectar with their production trends, health
 * percent, a crosshair, the selected fruit icon and a pulsing biohazard readout. Each DrawGUI call
 * eases the displayed numbers toward Overlord's live values, while Update copies Overlord's ratios
 * into three ConCounterMain dials found under Bottom. DrawGUI is hooked onto GUIManager.OnDrawGUI
 * and draws only while GameGUI.ME.renderEnabled is set. Victory or defeat scales the HUD object up
 * with Disappear and blocks later Appear calls.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/LevelHUD")]
public class LevelHUD : MonoBehaviour {
    private ConCounterMain dEn;
    private ConCounterMain dHe;
    private ConCounterMain dVp;

    private float dispValueEn = 0f;
    private float dispValueNectar = 0f;
    private float dispValueTreeSize = 0f;
    private float dispValueHealth = 0f;
    private float dispValueBio = 0f;
    private float dispValueNectarAvrg = 0f;
    private float dispValueEnergyAvrg = 0f;

    private string avrgstring;

    private bool appearAllow = true;

    public Texture2D biohazzard;
    public Texture2D crosshair;
    public float crosshairSize = 128;

    private float biotransition;

    private bool ficonIsOn;
    private int ficonIndex;

    private void Awake() {
        GUIManager.OnDrawGUI += DrawGUI;
    }

    private void Start() {
        dEn = transform.Find("Bottom/DispEnergy").GetComponent<ConCounterMain>();
        dHe = transform.Find("Bottom/DispHealth").GetComponent<ConCounterMain>();
        dVp = transform.Find("Bottom/DispVictory").GetComponent<ConCounterMain>();


        StartBioAnimation();

        GMessenger.AddListener<GameObject>(GameEvent.Victory, OnVictory);
        GMessenger.AddListener<GameObject>(GameEvent.Defeat, OnDefeat);
    }

    private void DrawGUI() {
        if (GameGUI.ME.renderEnabled) {
            useGUILayout = false;

            // Each call moves a value 1 percent of the remaining gap, so the pace follows how
            // often DrawGUI runs rather than time: rising from 0 toward 100, it shows 1 after one
            // call and about 63 after a hundred.
            dispValueEn = Mathf.Lerp(dispValueEn, Overlord.ME.totalEnergy, 0.01f);
            dispValueNectar = Mathf.Lerp(dispValueNectar, Overlord.ME.nectar, 0.01f);
            dispValueTreeSize = Mathf.Lerp(dispValueTreeSize, Overlord.ME.nodCount, 0.01f);
            dispValueHealth = Mathf.Lerp(dispValueHealth, Overlord.ME.percHE * 100, 0.01f);
            dispValueBio = Mathf.Lerp(dispValueBio, Overlord.ME.biohazzard, 0.01f);

            // The production averages use a factor of 0.001, so they drift ten times slower than
            // the values above.
            dispValueNectarAvrg = Mathf.Lerp(dispValueNectarAvrg, Overlord.ME.nectarProdAvrg, 0.001f);
            dispValueEnergyAvrg = Mathf.Lerp(dispValueEnergyAvrg, Overlord.ME.energyProdAvrg, 0.001f);


            GUI.skin = GameGUI.ME.skin;

            // element text style
            GUIStyle value;
            // This style belongs to the shared skin, and alignment changes persist on it, which is
            // why each box below sets alignment before drawing.
            value = GUI.skin.GetStyle("HUDvalue");


            Vector3 hp;

            // centered left maxEnergy
            hp = GUIAnchor.GetScreenPoint("AnchorHUDMidLeft");
            Rect posEnergyCap = new Rect(hp.x, hp.y, 100, 50);

            // The box ends at the anchor and is centred on it vertically; the health box below is
            // placed the same way.
            posEnergyCap.x -= posEnergyCap.width;
            posEnergyCap.y -= posEnergyCap.height/2;

            value.alignment = TextAnchor.MiddleRight;
            
            GUI.Box(posEnergyCap, "max "+Mathf.Round(Overlord.ME.capEnergy), value);


            // center middle right energy

            hp = GUIAnchor.GetScreenPoint("AnchorHUDMidRight");
            Rect posEnergy = new Rect(hp.x, hp.y, 100, 50);

            posEnergy.y -= posEnergy.height / 2;

            value.alignment = TextAnchor.MiddleLeft;
            avrgstring = "";
            // Only positive trends get an explicit plus: 0.3 shows as "+0" and -2.4 as "-2".
            if (dispValueEnergyAvrg > 0) {
                avrgstring += "+";
            }
            avrgstring += Mathf.Round(dispValueEnergyAvrg);

            GUI.Box(posEnergy, "" + Mathf.Round(dispValueEn) + " (" + avrgstring + ")", value);

            // lower right nectar
            hp = GUIAnchor.GetScreenPoint("AnchorHUDLowRight");
            Rect posNectar = new Rect(hp.x, hp.y, 150, 50);

            posNectar.y -= posNectar.height / 2;

            value.alignment = TextAnchor.MiddleLeft;
            avrgstring = "";
            if (dispValueNectarAvrg > 0) {
                avrgstring += "+";
            }
            avrgstring += Mathf.Round(dispValueNectarAvrg);

            GUI.Box(posNectar, "" + Mathf.Round(dispValueNectar) + " / " + Overlord.ME.nectarGoal + " (" + avrgstring + ")", value);

            // lower left health
            hp = GUIAnchor.GetScreenPoint("AnchorHUDLowLeft");
            Rect posHealth = new Rect(hp.x, hp.y, 100, 50);

            posHealth.x -= posHealth.width;
            posHealth.y -= posHealth.height / 2;

            value.alignment = TextAnchor.MiddleRight;

            GUI.Box(posHealth, "" + Mathf.Round(dispValueHealth) + "%", value);


            // crosshair
            float cross = crosshairSize;
            Rect posCross = new Rect(Screen.width / 2 - (cross / 2), Screen.height / 2 - (cross / 2), cross, cross);
            GUI.DrawTexture(posCross, crosshair);

            cross = 48;
            if (ficonIsOn) {
                // Drawn with its top-left 96 pixels left of and above the screen centre, so the
                // 48-pixel icon sits up and to the left of the crosshair.
                GUI.DrawTexture(new Rect(Screen.width / 2 - (cross * 2), Screen.height / 2 - (cross * 2), cross, cross), GameGUI.ME.fruitIcons[ficonIndex]);
            }



            // biohazzard

            value = GUI.skin.GetStyle("BioHazzard");
            Color c = Color.white;
            c.a = biotransition * 0.9f;

            GUI.color = c;

            // A 32-pixel icon 30 pixels in from the top-right corner; its alpha follows
            // biotransition, as does the label's.
            Rect posBio = new Rect(0, 0, 32, 32);
            posBio.x = Screen.width - posBio.width - 30;
            posBio.y = 30;
            GUI.DrawTexture(posBio, biohazzard);


            posBio.width = 300;
            posBio.height = 32;
            // The label becomes 300 wide and ends 10 pixels past the icon's left edge: at width
            // 1920 the icon starts at 1858 and the label spans 1568 to 1868.
            posBio.x-= posBio.width-10;
            
            GUI.Label(posBio, "" + Mathf.Round(dispValueBio)+"", value);
        }
    }

    /// <summary>
    /// Runs each frame, independently of renderEnabled, so the dials stay current even while the
    /// text HUD is hidden.
    /// </summary>
    private void Update() {
        dHe.prime = Overlord.ME.percHE;
        dEn.prime = Overlord.ME.percEN;
        dVp.prime = Overlord.ME.percVP;
    }

    private void OnDestroy() {
        GUIManager.OnDrawGUI -= DrawGUI;
        GMessenger.RemoveListener<GameObject>(GameEvent.Victory, OnVictory);
        GMessenger.RemoveListener<GameObject>(GameEvent.Defeat, OnDefeat);
    }


    /// <summary>
    /// Scales back to normal size over one second, unless victory or defeat has already happened.
    /// </summary>
    public void Appear() {
        if (appearAllow) {
            iTween.ScaleTo(gameObject, Vector3.one, 1);
        }
    }

    public void Disappear() {
        iTween.ScaleTo(gameObject, Vector3.one * 1.5f, 1);
    }

    /// <summary>
    /// Maps each fruit type to its slot in GameGUI.ME.fruitIcons; any other type hides the icon
    /// whatever isOn says.
    /// </summary>
    public void SetFruitIcon(bool isOn, FruitType ftype) {
        ficonIsOn = isOn; 
        switch (ftype) {
            case FruitType.Default:
                ficonIndex = 0;
                break;
            case FruitType.EnGenerator:
                ficonIndex = 1;
                break;
            case FruitType.NSynthetizer:
                ficonIndex = 2;
                break;
            case FruitType.Regrower:
                ficonIndex = 3;
                break;
            case FruitType.Flower:
                ficonIndex = 4;
                break;
            case FruitType.Shooter:
                ficonIndex = 5;
                break;
            case FruitType.Tentacle:
                ficonIndex = 6;
                break;
            case FruitType.Bomb:
                ficonIndex = 7;
                break;
            case FruitType.Slower:
                ficonIndex = 8;
                break;
            default:
                ficonIsOn = false;
                break;
        }
    }

    private void OnVictory(GameObject dispatcher) {
        Disappear();
        appearAllow = false;
    }

    private void OnDefeat(GameObject dispatcher) {
        Disappear();
        appearAllow = false;
    }



    /// <summary>
    /// biotransition stays 0 for the first 30 seconds, keeping the biohazard readout invisible,
    /// then swings between 0 and 1 every 30 seconds with a bouncing ease.
    /// </summary>
    private void StartBioAnimation() {
        iTween.ValueTo(gameObject, iTween.Hash(
            "looptype", iTween.LoopType.pingPong,
            "from", 0,
            "to", 1,
            "time", 30,
            "delay", 30,
            "easetype", iTween.EaseType.easeInOutBounce,
            "onupdate", "BioUpdate"
        ));
    }

    private void BioUpdate(float value) {
        biotransition = value;
    }

}
