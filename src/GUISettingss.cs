/*
 * Draws a settings screen every GUI frame with Unity's immediate-mode GUI. The screen has a
 * difficulty picker, sound and music sliders, hint and relax toggles, and a row of twelve language
 * flags. Each choice is written straight into a static field, so other code reads it without
 * holding a reference to this component. A change of difficulty raises startNewGame, and a change
 * of language starts LanguageManager.LoadLanguage as a coroutine on this component. All labels go
 * through LanguageManager.GetText, so they follow the language pack that is loaded.
 */
using UnityEngine;

[System.Serializable]
public class GUISettingss : MonoBehaviour
{
	public UnityEngine.GUISkin skinbottom;
	public static int defaultLanguage;
	public UnityEngine.GUISkin[] skinFlags;
	public UnityEngine.GUISkin skinmiddle;
	public UnityEngine.GUISkin skinrest;
	public UnityEngine.GUISkin skintop;
	private string[] GameLevel;
	public float maxwidth;
	public float maxheight;
	/// <summary>
	/// One entry per line. LanguageManager.GetNewLangs compares it line by line with the downloaded
	/// version list and then replaces it. A line without a ",version" part counts as version 1.
	/// </summary>
	public static string langsVersions = "English\nFrench\nGerman\nItalian\nPortuguese\nSpanish\nRussian\nJapanese\nChinese\nKorean\nArabic\nHindi";
	public static bool lite;
	public static bool netbook;
	/// <summary>
	/// Vertical shift added to every control in the difficulty and sound columns, which moves them
	/// 50 units above centre.
	/// </summary>
	private int offy = (-50);
	public static int prevLang;
	private int prevLevel;
	public static bool relaxMode;
	public static float savedTime;
	public static bool showHint;
	/// <summary>
	/// Index 0–4 into GameLevel, where 2 is the middle entry.
	/// </summary>
	public static int selectionLevel = 2;
	public static bool startNewGame = true;
	public static float volumeBG = 0.5f;
	public static float volumeFX = 1;
	/// <summary>
	/// Virtual screen width in GUI units, used when the real screen is narrower than this or the
	/// game runs on iOS or Android.
	/// </summary>
	public static int widthLimit = 720;

	public GUISettingss()
	{
		// Captures the level that is current at construction, so the first OnGUI does not treat an
		// earlier choice as a change.
		prevLevel = selectionLevel;
	}

	public void OnGUI()
	{
		// Rebuilt every frame, so the difficulty names switch as soon as a new language pack is
		// loaded.
		GameLevel = new string[] { LanguageManager.GetText("Beginner"), LanguageManager.GetText("Easy"), LanguageManager.GetText("Normal"), LanguageManager.GetText("Hard"), LanguageManager.GetText("Extreme") };
		maxwidth = Screen.width;
		maxheight = Screen.height;
		if (Screen.width < widthLimit || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// Scales the GUI so that layout is done in widthLimit units. For a 360x640 screen the
			// scale is 0.5 and maxheight becomes 720*640/360 = 1280, in integer division.
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3((1.0f * Screen.width) / widthLimit, (1.0f * Screen.width) / widthLimit, 1.0f));
			maxwidth = widthLimit;
			maxheight = (widthLimit * Screen.height) / Screen.width;
		}
		GUI.skin = skinrest;
		GUI.Label(new Rect(maxwidth / 2 - 240, maxheight / 2 - 140 + offy, 200, 40), LanguageManager.GetText("Game Difficulty"));
		GUI.skin = skintop;
		// The five levels are split over three grids so each can use its own skin. Each grid gets
		// selectionLevel shifted by the index of its first entry, so only the grid that holds the
		// value highlights it, and a grid that is not clicked returns what it was given. For
		// example, at level 2 the middle grid gets 1 and highlights "Normal"; clicking "Hard"
		// returns 2, and 1+2 gives 3.
		selectionLevel = GUI.SelectionGrid(new Rect(maxwidth / 2 - 240, maxheight / 2 - 100 + offy, 160, 60), selectionLevel, new string[] { GameLevel[0] }, 1);
		GUI.skin = skinmiddle;
		selectionLevel = 1 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 240, maxheight / 2 - 40 + offy, 160, 180), selectionLevel - 1, new string[] { GameLevel[1], GameLevel[2], GameLevel[3] }, 1);
		GUI.skin = skinbottom;
		selectionLevel = 4 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 240, maxheight / 2 + 140 + offy, 160, 60), selectionLevel - 4, new string[] { GameLevel[4] }, 1);
		GUI.skin = skinrest;
		GUI.Label(new Rect(maxwidth / 2 + 40, maxheight / 2 - 140 + offy, 200, 40), LanguageManager.GetText("Sounds Volume"));
		volumeFX = GUI.HorizontalSlider(new Rect(maxwidth / 2 + 40, maxheight / 2 - 90 + offy, 200, 40), volumeFX, 0, 1);
		GUI.Label(new Rect(maxwidth / 2 + 40, maxheight / 2 - 40 + offy, 200, 40), LanguageManager.GetText("Music Volume"));
		volumeBG = GUI.HorizontalSlider(new Rect(maxwidth / 2 + 40, maxheight / 2 + 10 + offy, 200, 40), volumeBG, 0, 1);
		showHint = GUI.Toggle(new Rect(maxwidth / 2 + 40, maxheight / 2 + 70 + offy, 250, 60), showHint, LanguageManager.GetText("Show Hint"));
		relaxMode = GUI.Toggle(new Rect(maxwidth / 2 + 40, maxheight / 2 + 140 + offy, 250, 60), relaxMode, LanguageManager.GetText("Relax Mode"));
		if (prevLevel != selectionLevel) {
			// startNewGame is only raised here and is never cleared in this class.
			startNewGame = true;
		}
		prevLevel = selectionLevel;
		// Twelve one-cell grids, one per flag skin, use the same offset scheme. skinFlags needs at
		// least twelve entries, and its order must match LanguageManager.langNames, because
		// defaultLanguage indexes that array.
		GUI.skin = skinFlags[0];
		defaultLanguage = GUI.SelectionGrid(new Rect(maxwidth / 2 - 360, maxheight - 60, 60, 60), defaultLanguage, new string[] { "" }, 1);
		GUI.skin = skinFlags[1];
		defaultLanguage = 1 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 300, maxheight - 60, 60, 60), defaultLanguage - 1, new string[] { "" }, 1);
		GUI.skin = skinFlags[2];
		defaultLanguage = 2 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 240, maxheight - 60, 60, 60), defaultLanguage - 2, new string[] { "" }, 1);
		GUI.skin = skinFlags[3];
		defaultLanguage = 3 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 180, maxheight - 60, 60, 60), defaultLanguage - 3, new string[] { "" }, 1);
		GUI.skin = skinFlags[4];
		defaultLanguage = 4 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 120, maxheight - 60, 60, 60), defaultLanguage - 4, new string[] { "" }, 1);
		GUI.skin = skinFlags[5];
		defaultLanguage = 5 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 60, maxheight - 60, 60, 60), defaultLanguage - 5, new string[] { "" }, 1);
		GUI.skin = skinFlags[6];
		defaultLanguage = 6 + GUI.SelectionGrid(new Rect(maxwidth / 2 - 0, maxheight - 60, 60, 60), defaultLanguage - 6, new string[] { "" }, 1);
		GUI.skin = skinFlags[7];
		defaultLanguage = 7 + GUI.SelectionGrid(new Rect(maxwidth / 2 + 60, maxheight - 60, 60, 60), defaultLanguage - 7, new string[] { "" }, 1);
		GUI.skin = skinFlags[8];
		defaultLanguage = 8 + GUI.SelectionGrid(new Rect(maxwidth / 2 + 120, maxheight - 60, 60, 60), defaultLanguage - 8, new string[] { "" }, 1);
		GUI.skin = skinFlags[9];
		defaultLanguage = 9 + GUI.SelectionGrid(new Rect(maxwidth / 2 + 180, maxheight - 60, 60, 60), defaultLanguage - 9, new string[] { "" }, 1);
		GUI.skin = skinFlags[10];
		defaultLanguage = 10 + GUI.SelectionGrid(new Rect(maxwidth / 2 + 240, maxheight - 60, 60, 60), defaultLanguage - 10, new string[] { "" }, 1);
		GUI.skin = skinFlags[11];
		defaultLanguage = 11 + GUI.SelectionGrid(new Rect(maxwidth / 2 + 300, maxheight - 60, 60, 60), defaultLanguage - 11, new string[] { "" }, 1);
		// prevLang starts at 0, so index 0 triggers no load from here;
		// LanguageManager.StartSequence loads the starting language itself.
		if (defaultLanguage != prevLang) {
			StartCoroutine(LanguageManager.LoadLanguage(defaultLanguage));
		}
		prevLang = defaultLanguage;
	}
}
