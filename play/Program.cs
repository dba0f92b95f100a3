using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace Play
{
	/// <summary>
	/// The start: does the host's part (scenes, frames, input) and reads commands from standard input.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (string.IsNullOrEmpty(Host.PersistentDataPath))
				Host.PersistentDataPath = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "save");
			Directory.CreateDirectory(Host.PersistentDataPath);

			using (GameServer server = GameServer.Start())
			{
				Scenes.Register();
				SceneManager.LoadScene(0);
				Host.Frame();

				string line;
				while (!Host.HasQuit && (line = Console.ReadLine()) != null)
				{
					if (!Run(line.Trim()))
						break;
				}
				if (!Host.HasQuit)
					Host.Quit();
			}
			return 0;
		}

		/// <summary>Runs one command; false when the game is to stop.</summary>
		public static bool Run(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return true;
			switch (words[0])
			{
				case "tap":
					Vector2 point = words.Length >= 3
						? new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture))
						: new Vector2(Screen.width / 2f, Screen.height / 2f);
					Host.QueueTouch(point);
					Host.Frame();
					break;
				case "click":
					Click(line.Substring(5).Trim());
					break;
				case "type":
					string[] parts = line.Split(' ', 3);
					Type(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "");
					break;
				case "back":
					Host.QueueKey(KeyCode.Escape);
					Host.Frame();
					break;
				case "pause":
					Host.Pause();
					break;
				case "wait":
					Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "show":
					Show();
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
			return true;
		}

		/// <summary>Presses the topmost active button named NAME (or whose path ends with it).</summary>
		public static bool Click(string name)
		{
			UnityEngine.UI.Button button = Named<UnityEngine.UI.Button>(name);
			if (button == null || !button.interactable)
			{
				Console.WriteLine("no button " + name);
				return false;
			}
			try
			{
				button.onClick.Invoke();
			}
			catch (Exception e)
			{
				// As in Unity, a handler's exception is logged and the game goes on.
				Debug.LogException(e);
			}
			Host.Frame();
			return true;
		}

		/// <summary>Sets the text of the topmost active field named NAME (or whose path ends with it).</summary>
		static void Type(string name, string text)
		{
			UnityEngine.UI.Text field = Named<UnityEngine.UI.Text>(name);
			if (field == null)
				Console.WriteLine("no field " + name);
			else
				field.text = text;
		}

		/// <summary>The topmost active T whose object name (or path end) is NAME.</summary>
		static T Named<T>(string name) where T : Component
		{
			return Host.AllObjects().Where(o => o.activeInHierarchy && o.transform.parent == null)
				.SelectMany(o => o.GetComponentsInChildren<T>(false))
				.LastOrDefault(c => c.gameObject.name == name || Path(c.transform).EndsWith("/" + name));
		}

		/// <summary>Prints the open menu and popups: each active Text as `path: text`, each Button's name.</summary>
		public static void Show()
		{
			foreach (GameObject root in Host.AllObjects().Where(o => o.activeInHierarchy && o.transform.parent == null))
			{
				foreach (Component ui in root.GetComponentsInChildren<Component>(false))
				{
					if (ui is UnityEngine.UI.Text text && text.enabled && !string.IsNullOrEmpty(text.text))
						Console.WriteLine(Path(text.transform) + ": " + text.text.Replace("\n", " "));
					else if (ui is UnityEngine.UI.Button)
						Console.WriteLine("[" + ui.gameObject.name + "]");
				}
			}
		}

		static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
