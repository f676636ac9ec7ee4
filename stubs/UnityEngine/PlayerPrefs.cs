// Stand-in for UnityEngine.PlayerPrefs: kept in a file so settings survive between runs. The folder comes from
// the environment (WOLF_PREFS_DIR), else the user's application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string folder;

		public static string Folder
		{
			get
			{
				if (folder == null)
				{
					folder = Environment.GetEnvironmentVariable("WOLF_PREFS_DIR");
					if (string.IsNullOrEmpty(folder))
						folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WolfQuest");
				}
				return folder;
			}
			set { folder = value; values = null; }
		}
		static string FilePath { get { return Path.Combine(Folder, "prefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		/// <summary>
		/// Each set rewrites the whole file at once, unlike Unity, which keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Folder);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values) lines.Add(Escape(p.Key) + "\t" + Escape(p.Value));
			File.WriteAllLines(FilePath, lines);
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v; int i; float f;
			if (!Values.TryGetValue(key, out v)) return defaultValue;
			if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
			return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? (int)f : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v; float f;
			return Values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
	}
}
