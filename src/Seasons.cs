/*
 * Turns the two child lights named LightWarm and LightCold a little each frame about random axes,
 * and tints fog and skybox from Overlord.ME values. Start must find both lights before Update
 * runs.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/Seasons")]
public class Seasons : MonoBehaviour {
	private Light lWarm { get { return lights[0]; } }
	private Light lCold { get { return lights[1]; } }
	public float progressRatio;
	private float dayduration = 2;
	private Light[] lights = new Light[2];
	private Vector3[] axes = new Vector3[2];
	private Quaternion[] initialRotations = new Quaternion[2];

	private void Start() {
		lights[0] = transform.Find("LightWarm").light;
		lights[1] = transform.Find("LightCold").light;
		axes[0] = Random.onUnitSphere;
		axes[1] = Random.onUnitSphere;
		initialRotations[0] = lWarm.transform.rotation;
		initialRotations[1] = lCold.transform.rotation;
	}

	private void Update() {
		for(int i = 0; i < lights.Length; i++) {
			// Gives 3 for the warm light and 2 for the cold one, so at progressRatio 1 they turn
			// 60 and 90 degrees per second.
			var diminish = (lights.Length - i + 1);
			lights[i].transform.rotation = lights[i].transform.rotation * Quaternion.AngleAxis( Time.deltaTime * progressRatio * (360f / dayduration / diminish), axes[i]);
		}

		var t = 1 - Overlord.ME.percHE;
		// Squaring keeps the tint weak early: percHE 0.5 gives t 0.25.
		t = t * t;
		RenderSettings.fogColor = Color.Lerp(Overlord.ME.mainColor, Color.red, t);
		var skyColor = Color.Lerp(Color.gray, new Color(0.5f,0,0,1), t);
		RenderSettings.skybox.SetFloat("_Blend", Mathf.Lerp(0,1,t));
		RenderSettings.skybox.SetColor("_Tint", skyColor);
	}
}
