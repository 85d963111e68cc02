/*
 * Relays game events through the string-keyed Messenger, using the GameEvent member's name as the
 * key, so callers pass the enum instead of raw strings. Each AddListener, RemoveListener and
 * Broadcast overload forwards to the Messenger overload with the same number of type arguments. A
 * listener added with Callback<T, U> is therefore reached only by a Broadcast<T, U> of the same
 * event. Enum.GetName returns null for a value that has no named GameEvent member.
 */
using UnityEngine;

internal class GMessenger {

	public static void AddListener(GameEvent eventType, Callback handler) {
		Messenger.AddListener(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	public static void AddListener<T>(GameEvent eventType, Callback<T> handler) {
		Messenger.AddListener<T>(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	public static void AddListener<T, U>(GameEvent eventType, Callback<T, U> handler) {
		Messenger.AddListener<T, U>(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	public static void AddListener<T, U, V>(GameEvent eventType, Callback<T, U, V> handler) {
		Messenger.AddListener<T, U, V>(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	public static void RemoveListener(GameEvent eventType, Callback handler) {
		Messenger.RemoveListener(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	public static void RemoveListener<T>(GameEvent eventType, Callback<T> handler) {
		Messenger.RemoveListener<T>(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	public static void RemoveListener<T, U>(GameEvent eventType, Callback<T, U> handler) {
		Messenger.RemoveListener<T, U>(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	public static void RemoveListener<T, U, V>(GameEvent eventType, Callback<T, U, V> handler) {
		Messenger.RemoveListener<T, U, V>(System.Enum.GetName(typeof(GameEvent), eventType), handler);
	}

	/// <summary>
	/// Sends no payload, so it reaches only listeners registered through the parameterless
	/// AddListener for the same event.
	/// </summary>
	public static void Broadcast(GameEvent eventType) {
		Messenger.Broadcast(System.Enum.GetName(typeof(GameEvent), eventType));
	}

	public static void Broadcast<T>(GameEvent eventType, T arg1) {
		Messenger.Broadcast<T>(System.Enum.GetName(typeof(GameEvent), eventType), arg1);
	}

	public static void Broadcast<T, U>(GameEvent eventType, T arg1, U arg2) {
		Messenger.Broadcast<T, U>(System.Enum.GetName(typeof(GameEvent), eventType), arg1, arg2);
	}

	public static void Broadcast<T, U, V>(GameEvent eventType, T arg1, U arg2, V arg3) {
		Messenger.Broadcast<T, U, V>(System.Enum.GetName(typeof(GameEvent), eventType), arg1, arg2, arg3);
	}
}
