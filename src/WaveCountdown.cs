/*
 * Shows a ticking countdown of the seconds until the next wave, using a digit sprite sheet and a
 * glow strip. Start caches both tint colours and hides the renderers, then CheckETA polls
 * WormGate.NEXT_WAVE_ETA every second and calls Reveal once it is within 15 seconds. Reveal starts
 * PerSec, which reschedules itself each second to update the digit, stretch the glow, fade both
 * and play a tick, until the count reaches 0 or the level ends. Conceal then flashes the glow wide
 * and fades everything out before hiding the renderers.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/WaveCountdown")]
public class WaveCountdown : MonoBehaviour {
    private Transform nums;
    private Transform glow;

    private Color defaultNum;
    private Color defaultGlow;

    public int count = 15;
    public bool revealed;

    /// <summary>
    /// Rises from 0 at a count of 15 to 1 at 0, clamped outside that range; a count of 6 gives 0.6
    /// and a glow 6 units wide.
    /// </summary>
    private float tantrum { get { return Mathf.InverseLerp(15, 0, count); } }

    void Start() {
        nums = transform.Find("Nums");
        glow = transform.Find("Glow");

        defaultNum = nums.renderer.material.GetColor("_TintColor");
        defaultGlow = glow.renderer.material.GetColor("_TintColor");

        SetReveleadFalse();

        InvokeRepeating("CheckETA", 1, 1);
    }

    private void CheckETA() {
        // Truncated to whole seconds; this keeps updating the count that PerSec reads while the
        // countdown runs.
        count = (int)WormGate.NEXT_WAVE_ETA;

        // revealed stops a second PerSec chain from starting; it stays true until 2.5 seconds
        // after Conceal.
        if (!Overlord.ME.levelConcluded && !revealed && count <= 15 && count > 0) {
            Reveal();
        }

    }

    private void PerSec() {
        SetTexture();

        glow.transform.localScale = new Vector3(tantrum * 10, 1, 1);

        // Resets to full tint and fades to 1 percent alpha in 0.9 seconds, so each digit flashes
        // and dims before the next tick.
        nums.renderer.material.SetColor("_TintColor", defaultNum);
        Color c;
        c = defaultNum;
        c.a *= 0.01f;
        iTween.ColorTo(nums.gameObject, iTween.Hash(
            "time", 0.9f,
            "namedcolorvalue", iTween.NamedValueColor._TintColor,
            "color", c
        ));

        glow.renderer.material.SetColor("_TintColor", defaultGlow);
        c = defaultGlow;
        c.a = 0;
        iTween.ColorTo(glow.gameObject, iTween.Hash(
            "time", 0.9f,
            "namedcolorvalue", iTween.NamedValueColor._TintColor,
            "color", c
        ));
        AudioManager.Play(AClips.ME.clockTick, null, 0.15f, 0.6f, 0, 1, 500, false);

        if (count <= 0 || Overlord.ME.levelConcluded) {
            Conceal();
        } else {
            Invoke("PerSec", 1);
        }
    }


    private void Reveal() {
        revealed = glow.renderer.enabled = nums.renderer.enabled = true;
        PerSec();
        iTween.ColorTo(nums.gameObject, iTween.Hash(
            "time", 0.5,
            "namedcolorvalue", iTween.NamedValueColor._TintColor,
            "color", defaultNum
        ));
        iTween.ColorTo(glow.gameObject, iTween.Hash(
            "time", 1,
            "namedcolorvalue", iTween.NamedValueColor._TintColor,
            "color", defaultGlow
        ));
    }

    private void Conceal() {

        CancelInvoke("PerSec");
        // Clears the running per-second fades so the closing tweens below take over.
        iTween.Stop(nums.gameObject);
        iTween.Stop(glow.gameObject);

        // Widens the glow into a full-alpha flash before it fades.
        glow.transform.localScale = new Vector3(60, 1, 20);

        Color c = defaultGlow;
        c.a = 1;
        glow.renderer.material.SetColor("_TintColor", c);

        float delay = 1.5f;

        iTween.ColorTo(nums.gameObject, iTween.Hash(
            "time", 0.5,
            "namedcolorvalue", iTween.NamedValueColor._TintColor,
            "a", 0,
            "delay", delay
        ));

        iTween.ColorTo(glow.gameObject, iTween.Hash(
            "time", 1,
            "namedcolorvalue", iTween.NamedValueColor._TintColor,
            "a", 0,
            "delay", delay
        ));

        if (revealed) {
            // Hides the renderers only after the 1.5-second delay plus the one-second glow fade.
            Invoke("SetReveleadFalse", delay + 1);
        }

    }

    private void SetReveleadFalse() {
        revealed = glow.renderer.enabled = nums.renderer.enabled = false;
    }

    private void SetTexture() {
        int nwidth = 4;
        int nheight = 4;

        // Picks a cell in a 4 by 4 sheet: the column is (count + 1) mod 4 and the row is count / 4
        // + 1 in integer division, so a count of 6 gives column 3, row 2.
        int indexX = Util.Mod(count + 1, nwidth);
        int indexY = count / nheight + 1;

        Vector3 uv = Util.getUVs(indexX, indexY, nwidth, nheight);
        nums.renderer.material.mainTextureScale = new Vector2(1f / nwidth, 1f / nheight);
        nums.renderer.material.mainTextureOffset = new Vector2(uv.x, uv.y);
    }
}
