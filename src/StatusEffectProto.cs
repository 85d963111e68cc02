/*
 * Base of the timed status effects an enemy can carry. Apply gives the effect time; it begins
 * when time is first given, runs while time is left, and ends when the time runs out or the
 * component goes (Enemy.Die destroys every status).
 */
using UnityEngine;

public enum StatusEffectApplyType {
	Cumulative
}

public class StatusEffectProto : MonoBehaviour {

	public float timeLeft;
	bool running;

	/// <summary>
	/// Cumulative adds time to what is left.
	/// </summary>
	public void Apply(float time, StatusEffectApplyType type) {
		timeLeft += time;
		if (!running && timeLeft > 0) {
			running = true;
			Begin();
		}
	}

	void Update() {
		if (!running)
			return;
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0) {
			timeLeft = 0;
			Stop();
		}
	}

	void OnDestroy() {
		Stop();
	}

	void Stop() {
		if (!running)
			return;
		running = false;
		End();
	}

	protected virtual void Begin() {
	}

	protected virtual void End() {
	}
}
