/*
 * Replacement for the string-keyed event messenger plug-in and its Callback delegates, written from
 * the game's calls only. Listeners are kept per event name; a broadcast calls, in the order they were
 * added, the listeners of the event whose delegate type matches its own argument types, and skips
 * the others. It calls the listeners present when it began, so a listener may add or remove
 * listeners meanwhile. Listeners whose object has been destroyed are dropped, never called.
 * The first add or broadcast creates the MessengerHelper (again if it was destroyed), which
 * clears everything when it is disabled; removing alone does not, as it often runs in teardown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public static class Messenger {

	static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();
	static MessengerHelper helper;

	public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
	public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }

	public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
	public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }

	public static void Broadcast(string eventType) {
		foreach (Delegate d in Live(eventType))
			if (d is Callback c)
				c();
	}

	public static void Broadcast<T>(string eventType, T arg1) {
		foreach (Delegate d in Live(eventType))
			if (d is Callback<T> c)
				c(arg1);
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2) {
		foreach (Delegate d in Live(eventType))
			if (d is Callback<T, U> c)
				c(arg1, arg2);
	}

	public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) {
		foreach (Delegate d in Live(eventType))
			if (d is Callback<T, U, V> c)
				c(arg1, arg2, arg3);
	}

	/// <summary>Removes every listener of every event.</summary>
	public static void Cleanup() {
		listeners.Clear();
	}

	static void Add(string eventType, Delegate handler) {
		Touch();
		if (eventType == null || handler == null)
			return;
		List<Delegate> list;
		if (!listeners.TryGetValue(eventType, out list))
			listeners[eventType] = list = new List<Delegate>();
		list.RemoveAll(Dead);
		list.Add(handler);
	}

	static void Remove(string eventType, Delegate handler) {
		List<Delegate> list;
		if (eventType == null || handler == null || !listeners.TryGetValue(eventType, out list))
			return;
		int i = list.LastIndexOf(handler);
		if (i >= 0)
			list.RemoveAt(i);
	}

	// The event's live listeners as they are now, after dropping those of destroyed objects.
	static Delegate[] Live(string eventType) {
		Touch();
		List<Delegate> list;
		if (eventType == null || !listeners.TryGetValue(eventType, out list))
			return Array.Empty<Delegate>();
		list.RemoveAll(Dead);
		return list.ToArray();
	}

	static bool Dead(Delegate d) {
		UnityEngine.Object o = d.Target as UnityEngine.Object;
		return !ReferenceEquals(o, null) && o == null;
	}

	static void Touch() {
		if (helper == null)
			helper = new GameObject("MessengerHelper").AddComponent<MessengerHelper>();
	}
}
