/*
 * Runs callbacks after a coroutine finishes: callbacks are grouped per coroutine in a shared
 * dictionary, and one waiter yields on it, removes the entry, then invokes each callback in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ELNERA.BaseUnity;

using UnityEngine;

public static class CoroutineExtensions
{
	static readonly Dictionary<Coroutine, List<Action>> WaitingRoutines = new();

	public static void Wait(this Coroutine coroutine, Action onDone)
	{
		if (WaitingRoutines.ContainsKey(coroutine))
		{
			WaitingRoutines[coroutine].Add(onDone);
		}
		else
		{
			WaitingRoutines.Add(coroutine, new List<Action>());
			WaitingRoutines[coroutine].Add(onDone);
			// Only the first callback for a coroutine starts a waiter; later ones just append.
			CoroutineExecutor.Instance.StartCoroutine(WaitRoutine(coroutine));
		}
	}

	static IEnumerator WaitRoutine(Coroutine routine)
	{
		yield return routine;
		List<Action> actions = WaitingRoutines[routine];
		WaitingRoutines.Remove(routine);
		foreach (Action action in actions)
		{
			action();
		}
	}
}
