// Stand-in for the ad switcher plug-in's native side, which answers on a later frame: an ad service, not rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;

class AdSwitcherRunner : MonoBehaviour
{
	static AdSwitcherRunner runner;
	List<Action> pending = new List<Action>(), ready = new List<Action>();

	public static void Later(Action action)
	{
		if (runner == null)
		{
			var go = new GameObject("~AdSwitcher");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<AdSwitcherRunner>();
		}
		runner.pending.Add(action);
	}

	// Work queued during one frame runs in a later frame's Update.
	void Update()
	{
		var run = ready;
		ready = pending;
		pending = new List<Action>();
		foreach (var action in run) action();
	}
}
