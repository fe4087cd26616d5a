/*
 * Loads translated UI strings from per-language text files and serves them through GetText. Start
 * picks a platform-specific folder for these files and runs StartSequence. StartSequence copies
 * the bundled files there if they are absent, loads the chosen language, fetches newer files from
 * a web server, then loads the language again and sets allDone. Each file holds "key =
 * translation" lines, which are parsed into the static langPack that every GetText caller shares.
 * langspath and separator are set in Start and must be set before LoadLanguage runs.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

[System.Serializable]
public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// Bundled language files. Each asset's name becomes its file name, and LoadLanguage looks
	/// files up by langNames entry, so the names need to match.
	/// </summary>
	public TextAsset[] langFiles;
	/// <summary>
	/// The order here fixes the language indices used by GUISettingss.defaultLanguage and its flag
	/// row.
	/// </summary>
	public static string[] langNames = new string[] { "English", "French", "German", "Italian", "Portuguese", "Spanish", "Russian", "Japanese", "Chinese", "Korean", "Arabic", "Hindi" };
	public static string gameName = "ColorSudoku";
	public static Hashtable langPack = new Hashtable();
	public static string langspath;
	private string langsURL;
	public static string separator;
	public static bool allDone;
	private bool getDone;
	public static int loadedLang;

	public void Start()
	{
		langsURL = "http://games.example/" + gameName + "/Languages/";
		getDone = false;
		allDone = false;
		// Only the Windows player changes this to a backslash.
		separator = "/";
		langspath = Application.persistentDataPath + "/Languages";
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			langspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Languages";
			if (!Directory.Exists(langspath)) {Directory.CreateDirectory(langspath);}
		}
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			langspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Languages";
			if (!Directory.Exists(langspath)) {Directory.CreateDirectory(langspath);}
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			langspath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Caches") + "/" + gameName + "/Languages";
			if (!Directory.Exists(langspath)) {Directory.CreateDirectory(langspath);}
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			langspath = Application.persistentDataPath + "/Languages";
			if (!Directory.Exists(langspath)) {Directory.CreateDirectory(langspath);}
		}
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			// On Windows the files sit beside the game data, with slashes turned into backslashes
			// so every path built with separator uses one style.
			string stringpath = Application.dataPath;
			stringpath = stringpath.Replace("/", "\\");
			langspath = stringpath + "\\Languages";
			separator = "\\";
			Directory.CreateDirectory(langspath);
		}
		if (Application.platform == RuntimePlatform.LinuxPlayer)
		{
			langspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Languages";
			if (!Directory.Exists(langspath)) {Directory.CreateDirectory(langspath);}
		}
		// Covers platforms not listed above, which keep the persistentDataPath folder.
		if (!Directory.Exists(langspath)) {Directory.CreateDirectory(langspath);}
		StartCoroutine(StartSequence());
	}

	public static string GetText(string key)
	{
		// A missing key falls back to the key itself, so an untranslated string is shown in its
		// key wording. Found Arabic text is passed through ArabicFixer before it is returned.
		string t = langPack[key] as string;
		if (t == null) {t = key;}
		else if (langNames[loadedLang] == "Arabic") {t = ArabicSupport.ArabicFixer.Fix(t);}
		return t;
	}

	public IEnumerator GetNewLangs()
	{
		WWW urllangs = new WWW(langsURL + "version.txt");
		yield return urllangs;
		if (!String.IsNullOrEmpty(urllangs.error))
		{
			Debug.Log(urllangs.error);
		}
		else
		{
			string newLangVersions = urllangs.text;
			if (newLangVersions != GUISettingss.langsVersions)
			{
				// Lines are paired by index, and each online line is read as "name,version". For
				// example, local "French" against online "French,3" gives newVer 3 > oldVer 1, so
				// French.txt is downloaded into langspath.
				string[] onlines = newLangVersions.Split(new char[] { '\n' });
				string[] lines = GUISettingss.langsVersions.Split(new char[] { '\n' });
				for (int i = 0; i < lines.Length; i++)
				{
					if (i >= onlines.Length)
					{
						break;
					}
					string[] newLangInfo = onlines[i].Split(new char[] { ',' });
					string[] langInfo = lines[i].Split(new char[] { ',' });
					if (newLangInfo.Length < 2 || !IsLangFileName(langInfo[0]))
					{
						continue;
					}
					int newVer = UnityScript.Lang.UnityBuiltins.parseInt(newLangInfo[1]);
					int oldVer;
					if (langInfo.Length > 1)
					{
						oldVer = UnityScript.Lang.UnityBuiltins.parseInt(langInfo[1]);
					}
					else
					{
						oldVer = 1;
					}
					if (newVer > oldVer)
					{
						WWW www = new WWW(langsURL + langInfo[0] + ".txt");
						yield return www;
						if (!String.IsNullOrEmpty(www.error))
						{
							Debug.Log(www.error);
						}
						else
						{
							byte[] theFile = www.bytes;
							File.WriteAllBytes(langspath + separator + langInfo[0] + ".txt", theFile);
						}
					}
				}
				// Runs only after version.txt was fetched. Once the local list is replaced, a
				// later run in the same session downloads nothing unless the server list changes
				// again.
				GUISettingss.langsVersions = newLangVersions;
			}
		}
		// Set on every path, including a failed request, so the wait in StartSequence always ends.
		getDone = true;
	}

	/// <summary>
	/// Accepts only a bare file name: not empty, "." or "..", and containing no path separator or
	/// invalid file-name character. This keeps the write in GetNewLangs inside langspath.
	/// </summary>
	private static bool IsLangFileName(string name)
	{
		if (String.IsNullOrEmpty(name) || name == "." || name == "..")
		{
			return false;
		}
		return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && Path.GetFileName(name) == name;
	}

	public void SaveLangs()
	{
		for (int i = 0; i < langFiles.Length; i++)
		{
			// Existing files are kept, so a newer downloaded copy is not overwritten by the
			// bundled one on the next start.
			if (!File.Exists(langspath + separator + langFiles[i].name + ".txt"))
			{
				File.WriteAllBytes(langspath + separator + langFiles[i].name + ".txt", langFiles[i].bytes);
			}
		}
	}

	public IEnumerator StartSequence()
	{
		SaveLangs();
		yield return null;
		StartCoroutine(LoadLanguage(GUISettingss.defaultLanguage));
		StartCoroutine(GetNewLangs());
		// Polls once per frame until GetNewLangs finishes; the second load then picks up any file
		// it downloaded.
		while (!getDone)
		{
			yield return null;
		}
		StartCoroutine(LanguageManager.LoadLanguage(GUISettingss.defaultLanguage));
		allDone = true;
	}

	public static IEnumerator LoadLanguage(int lang)
	{
		// Filled separately and swapped in at the end, so GetText never reads a half-built table.
		Hashtable newLangPack = new Hashtable();
		string filePath = langspath + separator + langNames[lang] + ".txt";
		WWW www = new WWW("file://" + filePath);
		yield return www;
		string tex = www.text;
		string[] lines = tex.Split(new char[] { '\n' });
		for (int i = 0; i < lines.Length; i++)
		{
			// Only the text before the first " = " and the part after it are used. Hashtable.Add
			// throws on a duplicate key, which ends the coroutine before the swap, so a file with
			// a repeated key leaves the previous pack active.
			if (lines[i].Contains(" = "))
			{
				string Key = lines[i].Split(new string[] {" = "}, StringSplitOptions.None)[0];
				string Trn = lines[i].Split(new string[] {" = "}, StringSplitOptions.None)[1];
				// "#n" in a file becomes a line break in the translation.
				Trn = Trn.Replace("#n", "\n");
				newLangPack.Add(Key, Trn);
			}
		}
		langPack = newLangPack;
		loadedLang = lang;
	}

	/// <summary>
	/// Splits the text on spaces. In each word that contains extraChar, every occurrence is swapped
	/// with the character before it, so it moves one place earlier; an occurrence at index 0 stays
	/// where it is. For example, [a, b, extraChar] becomes [a, extraChar, b].
	/// </summary>
	public static string HindiFixer(string originalText)
	{
		string[] parts = originalText.Split(new char[] { ' ' });
		char extraChar = 'ि';
		string stringChar = extraChar + string.Empty;
		for (int j = 0; j < parts.Length; j++)
		{
			if (parts[j].Contains(stringChar))
			{
				char[] hindiChars = parts[j].ToCharArray();
				for (int i = 1; i < hindiChars.Length; i++)
				{
					if (hindiChars[i] == extraChar)
					{
						hindiChars[i] = hindiChars[i - 1];
						hindiChars[i - 1] = extraChar;
					}
				}
				parts[j] = new string(hindiChars);
			}
		}
		return String.Join(" ", parts);
	}
}
