// Stand-in for the Unity engine's Debug (one line to standard output) and PlayerPrefs (kept in a
// file whose path the host gives, so that progress survives a restart).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string path;

		internal static void load(string file)
		{
			path = file;
			values = new Dictionary<string, string>();
			if (file != null && File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file).Where(l => l.Contains('\t')))
				{
					values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
				}
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return values.ContainsKey(key) ? int.Parse(values[key], CultureInfo.InvariantCulture) : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return values.ContainsKey(key) ? float.Parse(values[key], CultureInfo.InvariantCulture) : defaultValue; }

		public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

		/// <summary>Writes every value to the file.</summary>
		public static void Save()
		{
			if (path != null)
			{
				File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value));
			}
		}
	}
}
