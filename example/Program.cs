using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Does Unity's part for the game's scripts: builds the start scene, applies the "set" lines at the
// top of the input, activates the scene and feeds it the rest of the input, one host event a line.
// A fixed seed, so that a run's random choices (loading bar, ads) repeat.
UnityEngine.Random.InitState(7);
Scene scene = new Scene();
bool started = false;
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0 || words[0].StartsWith("#"))
	{
		continue;
	}
	if (!started && words[0] != "set")
	{
		scene.Start();
		started = true;
	}
	Console.WriteLine("> " + line);
	switch (words[0])
	{
		case "set":
			scene.Set(words[1], string.Join(" ", words.Skip(2)));
			break;
		case "press":
			scene.Press(words[1], words.Skip(2).ToArray());
			break;
		case "key":
			scene.Key(words[1]);
			break;
		case "wait":
			scene.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
			break;
		case "show":
			scene.Show(words.Length > 1 ? scene.Find(words[1]) : scene.root);
			break;
	}
}
