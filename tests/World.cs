using System;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the game for each test: the start's scene, a new save folder, Steam and
/// preferences cleared, and the first frames run.
/// </summary>
public abstract class World
{
	protected World()
	{
		SteamAPI.Reset();
		PlayerPrefs.DeleteAll();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Restart();
	}

	/// <summary>
	/// Holds the inputs for that many seconds of frames.
	/// </summary>
	protected static void Run(float seconds, params string[] inputs)
	{
		Game.Hold(inputs);
		Engine.Run((int)Math.Round(seconds * 60));
	}

	/// <summary>
	/// Presses the input for a tenth of a second and releases it for another.
	/// </summary>
	protected static void Push(string input)
	{
		Run(.1f, input);
		Run(.1f);
	}

	/// <summary>
	/// Ends this start and begins another on the same save folder, as a new launch would.
	/// </summary>
	protected static void Restart()
	{
		Engine.Reset();
		Engine.RegisterScene(0, Game.Build);
		Game.Build();
		Run(.5f);
	}

	protected static GameManager Gm => GameManager.instance;

	protected static Vector3 PlayerPos => Gravity.instance.transform.position;

	protected static bool Achieved(string name) => SteamUserStats.GetAchievement(name, out bool achieved) && achieved;

	protected static T Field<T>(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(target);
		}
		throw new MissingFieldException(name);
	}
}
