// The start: does the engine's part for the game's scripts, reading frames and inputs from standard input.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each input line is a frame count and the inputs held for those frames, e.g. "30 right jump";
/// one status line is printed after each. Ends at the end of input or when the game quits.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "platformer-example");
		Directory.CreateDirectory(Application.persistentDataPath);
		Engine.RegisterScene(0, Game.Build);
		Game.Build();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || !int.TryParse(words[0], out int frames)) continue;
			Game.Hold(words[1..]);
			Engine.Run(frames);
			Console.WriteLine(Game.Status());
		}
	}
}
