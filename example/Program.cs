// The start: does the engine's part for the game's scripts, reading frames and inputs from standard input.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each input line is a frame count and the inputs held for those frames, e.g. "30 right jump";
/// its buttons are pressed anew even when the line before held them too;
/// one status line is printed after each. Ends at the end of input or when the game quits.
/// </summary>
public static class Program
{
	private static readonly string[] Axes = { "right", "left", "up", "down" };

	public static void Main()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "platformer-example");
		Directory.CreateDirectory(Application.persistentDataPath);
		Engine.RegisterScene(0, Game.Build);
		Game.Build();
		string line;
		string[] held = new string[0];
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || !int.TryParse(words[0], out int frames)) continue;
			// A button held on the line before is released for this line's first frame, so that it is pressed anew.
			string[] repeated = Array.FindAll(words[1..], w => Array.IndexOf(held, w) >= 0 && Array.IndexOf(Axes, w) < 0);
			if (repeated.Length > 0 && frames > 0)
			{
				Game.Hold(Array.FindAll(words[1..], w => Array.IndexOf(repeated, w) < 0));
				Engine.Run(1);
				frames--;
			}
			Game.Hold(held = words[1..]);
			Engine.Run(frames);
			Console.WriteLine(Game.Status());
		}
	}
}
