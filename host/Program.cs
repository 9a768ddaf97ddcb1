// The program: boots the game, then reads commands, one a line, from a file or standard input.
// Usage: Host [--data DIR] [SCRIPT]
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace LostCubesHost
{
	/// <summary>
	/// Boots the game from an optional data directory, runs frames until the first scene has
	/// loaded, then runs commands one a line from a script file or standard input. Each line is
	/// trimmed; blank lines and lines starting with "#" are skipped. A failing command prints one
	/// line and the next one runs. Reading stops at end of input, at `quit`, or once the game has
	/// asked to quit, which is then requested if it has not been.
	/// </summary>
	public static class Program
	{
		const string Usage = "usage: Host [--data DIR] [SCRIPT]\n"
			+ "commands: wait SECONDS | tap NAME | tap X Y | drag NAME NAME ... | pinch FACTOR | key KEY | answer BUTTON"
			+ " | pause | resume | look | quit\n"
			+ "NAME: an object's name, a path ending in it (TextMusic/Switch/Slide), or a board cell X,Y";

		public static int Main(string[] args)
		{
			string dataDir = "userdata";
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				// "--data" takes the next argument; given last it has none and becomes the script
				// path instead, and of several other arguments the last one is the script.
				if (args[i] == "--data" && i + 1 < args.Length)
					dataDir = args[++i];
				else if (args[i] == "--help" || args[i] == "-h")
				{
					Console.WriteLine(Usage);
					return 0;
				}
				else
					script = args[i];
			}

			Game.Boot(dataDir);
			Game.WaitLoaded();

			TextReader input = script != null ? new StreamReader(script) : Console.In;
			string line;
			while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				try
				{
					if (!Run(line))
						break;
				}
				catch (Exception e)
				{
					// An ArgumentException (unknown command, nothing under that name) prints only
					// its message; any other error prints its full text with the stack.
					Console.WriteLine("! " + line + ": " + (e is ArgumentException ? e.Message : e.ToString()));
				}
			}
			if (!EngineHost.QuitRequested)
				Game.Quit();
			return 0;
		}

		// Runs one command; false when it was `quit`.
		static bool Run(string line)
		{
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			string[] rest = new string[words.Length - 1];
			Array.Copy(words, 1, rest, 0, rest.Length);
			float x, y;
			switch (words[0])
			{
			case "wait":
				Game.Wait(float.Parse(rest[0], CultureInfo.InvariantCulture));
				break;
			case "tap":
				// "tap 120 40" taps that screen point; any other words are joined back with
				// spaces, so "tap Play Button" looks for "Play Button".
				if (rest.Length == 2 && float.TryParse(rest[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					&& float.TryParse(rest[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					Game.TapAt(x, y);
				else
					Game.Tap(string.Join(" ", rest));
				break;
			case "drag":
				Game.Drag(rest);
				break;
			case "pinch":
				Game.Pinch(float.Parse(rest[0], CultureInfo.InvariantCulture));
				break;
			case "key":
				Game.Key(rest[0]);
				break;
			case "answer":
				Game.Answer(rest[0]);
				break;
			case "pause":
				Game.Pause();
				break;
			case "resume":
				Game.Resume();
				break;
			case "look":
				Console.Write(Game.Look());
				Console.WriteLine();
				break;
			case "quit":
				return false;
			default:
				throw new ArgumentException("unknown command (" + Usage.Replace("\n", "; ") + ")");
			}
			return true;
		}
	}
}
