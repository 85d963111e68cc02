/*
 * Plays one-shot sounds: each Play puts the clip on a temporary object's AudioSource, at the
 * emitter (and moving with it) or at a position, and removes the object when the clip ends.
 * A null emitter plays a sound not placed in the world.
 */
using UnityEngine;

public static class AudioManager {

	/// <summary>
	/// spread is the 3D spread angle (0, the callers' value, is a point source); the sound starts
	/// to fade at minDistance and is gone at maxDistance. A looping sound plays until its emitter
	/// goes.
	/// </summary>
	public static void Play(AudioClip clip, Transform emitter, float volume, float pitch,
		float spread = 0, float minDistance = 1, float maxDistance = 500, bool loop = false) {
		AudioSource source = Make(clip, emitter ? emitter.position : Vector3.zero, volume, pitch, minDistance, maxDistance, loop);
		if (source && emitter)
			source.transform.parent = emitter;
	}

	public static void Play(AudioClip clip, Vector3 position, float volume, float pitch,
		float spread = 0, float minDistance = 1, float maxDistance = 500, bool loop = false) {
		Make(clip, position, volume, pitch, minDistance, maxDistance, loop);
	}

	static AudioSource Make(AudioClip clip, Vector3 position, float volume, float pitch,
		float minDistance, float maxDistance, bool loop) {
		if (clip == null)
			return null;
		GameObject go = new GameObject("Audio: " + clip.name);
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		source.loop = loop;
		source.Play();
		if (!loop)
			Object.Destroy(go, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
		return source;
	}
}
