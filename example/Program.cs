// The start: plays the engine's part for the game. Builds the game scene, steps frames at 30 a second and
// moves the pointer as a touch script says (lines "SECONDS down|move|up X Y", screen pixels), then runs
// some seconds more, printing what happens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using App.Game.Actions.Concrete;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public static class Program
	{
		const int FramesPerSecond = 30;

		public static int Main(string[] args)
		{
			string script = args.Length > 0 && args[0] != "-" ? File.ReadAllText(args[0]) : Console.In.ReadToEnd();
			float more = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 5f;
			List<string[]> touches = new List<string[]>();
			string[] lines = script.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string[] words = lines[i].Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#")) continue;
				if (!Valid(words))
				{
					Console.Error.WriteLine("touch script line " + (i + 1) + " is not \"SECONDS down|move|up [X Y]\": " + lines[i].Trim());
					return 1;
				}
				touches.Add(words);
			}
			float end = (touches.Count > 0 ? Number(touches[touches.Count - 1][0]) : 0f) + more;

			GameScene.Load();
			Console.WriteLine("home button at " + Format(GameScene.ScreenOf(GameScene.HomeButton.transform.position)));
			string scene = SceneManager.GetActiveScene().name;
			int next = 0;
			for (int frame = 1; frame <= Mathf.Round(end * FramesPerSecond); frame++)
			{
				float time = frame / (float)FramesPerSecond;
				for (; next < touches.Count && Number(touches[next][0]) < time; next++) Touch(touches[next]);
				Host.Step(1f / FramesPerSecond);
				if (SceneManager.GetActiveScene().name != scene)
				{
					scene = SceneManager.GetActiveScene().name;
					Console.WriteLine(Seconds(time) + " scene changed to " + scene);
				}
				if (frame % FramesPerSecond == 0) Console.WriteLine(Seconds(time) + " " + State() + " scene " + scene);
			}
			return 0;
		}

		static void Touch(string[] words)
		{
			Vector2 point = words.Length > 3 ? new Vector2(Number(words[2]), Number(words[3])) : (Vector2)Input.mousePosition;
			switch (words[1])
			{
				case "down": Host.PointerDown(point); break;
				case "move": Host.PointerMove(point); break;
				case "up": Host.PointerMove(point); Host.PointerUp(); break;
			}
		}

		static bool Valid(string[] words)
		{
			float number;
			return (words.Length == 2 || words.Length == 4) && Array.IndexOf(new[] { "down", "move", "up" }, words[1]) >= 0 &&
				words.Where((word, i) => i != 1).All(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number));
		}

		static string State()
		{
			if (GameScene.Player == null) return "player - camera - house -";
			HouseController house = GameScene.House;
			return "player " + GameScene.Player.State + " " + Format(GameScene.Player.transform.position) +
				" camera " + Format(GameScene.Camera.transform.position) + " house " + (house ? house.State.ToString() : "-");
		}

		static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		static string Seconds(float time)
		{
			return time.ToString("0.00", CultureInfo.InvariantCulture) + "s";
		}

		static string Format(Vector3 v)
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", v.x, v.y);
		}
	}
}
