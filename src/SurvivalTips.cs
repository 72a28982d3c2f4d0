using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tips shown after a death, per environment, read from Resources on first use. An underscore in a
/// tip marks a line break.
/// </summary>
public class SurvivalTips : ScriptableObject
{
	public const string FILE_NAME = "SurvivalTips";

	[Serializable]
	public class EnvironmentTips
	{
		public LevelEnvironment environment;
		public string[] tips;
	}

	static SurvivalTips s_instance;

	public static SurvivalTips instance
	{
		get
		{
			if (null == s_instance)
				s_instance = Resources.Load<SurvivalTips>(FILE_NAME);
			return s_instance;
		}
	}

	/// <summary>
	/// Loads the tips for a caller that waits on it as a coroutine.
	/// </summary>
	public static IEnumerator InstanceFromDefaultPath()
	{
		Debug.Log((instance == null ? 0 : instance.environments.Length) + " environments with survival tips.");
		yield break;
	}

	public string[] generalTips;
	public EnvironmentTips[] environments;

	/// <summary>
	/// A random tip for the environment, drawn from its own tips and the general ones.
	/// </summary>
	public string FindRandomTipForEnvironment(LevelEnvironment environment)
	{
		List<string> pool = new List<string>(generalTips);
		foreach (EnvironmentTips e in environments)
			if (e.environment == environment)
				pool.AddRange(e.tips);
		return pool.Count == 0 ? string.Empty : pool[UnityEngine.Random.Range(0, pool.Count)];
	}
}
