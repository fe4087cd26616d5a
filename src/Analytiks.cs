/*
 * Works out a per-platform log folder, creates it, reads the stored run count, and then starts two
 * coroutines that post analytics forms over HTTP. Start sets the static logspath and separator and
 * kicks off both uploads without waiting for either. reportDevice sends device and screen details
 * once. LogEvent sends an event to one endpoint, then to a second, and updates the shared statics
 * logDate, timeZone and uploadOk for other code to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Analytiks : MonoBehaviour
{
    [NonSerialized]
    public static int totalsessions;
    [NonSerialized]
    public static int runs;
    [NonSerialized]
    public static int session = 1;
    [NonSerialized]
    public static string logDate;
    [NonSerialized]
    public static string gameName = "ColorSudoku";
    [NonSerialized]
    public static string timeZone;
    [NonSerialized]
    public static bool uploadOk;
    [NonSerialized]
    public static string logspath;
    [NonSerialized]
    public static string separator;

    public void Start()
    {
        // The forward slash is the default separator; only the Windows player branch switches it
        // to a backslash.
        separator = "/";
        // This default path applies to any platform the branches below do not match, and the final
        // existence check creates it.
        logspath = Application.persistentDataPath + "/Logs";

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            // On the macOS editor and player the logs live under the user's Library/Application
            // Support folder, in a subfolder named after gameName.
            logspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
           if (!System.IO.Directory.Exists(logspath)) { System.IO.Directory.CreateDirectory(logspath); }
        }

        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            logspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
           if (!System.IO.Directory.Exists(logspath)) { System.IO.Directory.CreateDirectory(logspath); }
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // iOS keeps its logs under Library/Caches inside the personal folder.
            logspath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Caches") + "/" + gameName + "/Logs";
           if (!System.IO.Directory.Exists(logspath)) { System.IO.Directory.CreateDirectory(logspath); }
        }
        if (Application.platform == RuntimePlatform.Android)
        {
           logspath = Application.persistentDataPath + "/Logs";
           if (!System.IO.Directory.Exists(logspath)) { System.IO.Directory.CreateDirectory(logspath); }
        }

        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // The Windows player writes logs beside the data folder, with forward slashes turned
            // into backslashes so the path matches the separator.
            String dataPathPlus = Application.dataPath;
            dataPathPlus = dataPathPlus.Replace("/", "\\");
            logspath = dataPathPlus + "\\Logs";
            separator = "\\";
            System.IO.Directory.CreateDirectory(logspath);
        }
        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            logspath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
           if (!System.IO.Directory.Exists(logspath)) { System.IO.Directory.CreateDirectory(logspath); }
        }
        // This covers the default path for platforms with no branch of their own.
        if (!System.IO.Directory.Exists(logspath)) { System.IO.Directory.CreateDirectory(logspath); }
                
        // Reads the run count from the "Runs" key, or 0 if none is stored; LogEvent later sends it
        // as the Session field.
        runs = PlayerPrefs.GetInt("Runs", 0);
        // Both coroutines start at once, and neither waits for the other.
        StartCoroutine(LogEvent("Start Game"));
        StartCoroutine(reportDevice());
    }
	
	public static IEnumerator reportDevice()
	{
		String deviceId;
		String deviceModel;
		String osVersion;
		String appVersion;
		String locale;
		String platform;
		String screenSize;
		String sessionToken;

		deviceId = SystemInfo.deviceUniqueIdentifier;
		deviceModel = SystemInfo.deviceModel;
		osVersion = SystemInfo.operatingSystem;
		appVersion = Application.version;
		// Uses the current region's ToString as the locale, not the UI culture.
		locale = (System.Globalization.RegionInfo.CurrentRegion).ToString();
		platform = Application.platform.ToString();
		screenSize = Screen.width + "x" + Screen.height;
		// Sends the static session counter, which starts at 1.
		sessionToken = session.ToString();

		WWWForm form = new WWWForm();
		form.AddField("strTrackingID", deviceId);
		form.AddField( "strDevice", deviceModel );
		form.AddField( "strOS", osVersion );
		form.AddField( "strVersion", appVersion );
		form.AddField( "strLocale", locale );
		form.AddField( "strPlatform", platform );
		form.AddField( "strScreen", screenSize );
		form.AddField( "strSession", sessionToken );
		WWW www = new WWW("http://www.stats.example/server/statsmobile.php", form );
		// Yielding suspends the coroutine until the request completes; the response is never read.
		yield return www; 
	}

    public static IEnumerator LogEvent(string Event) {
        String apiUrl;
        String apiKey;
        String gameTitle;
        String Full_Time;
        String Full_Date;
        String zoneName;
        String sessionKey;
        String deviceid;
        String responseText;

        apiUrl = "http://www.api.example/capi/playsessions.php?gameid=1";
        apiKey = "YOUR_API_KEY";
        gameTitle = gameName;

        // Uses local time, formatted as a two-digit year, month and day joined by underscores.
        Full_Time = DateTime.Now.ToString("HH:mm:ss");
        Full_Date = DateTime.Now.ToString("yy_MM_dd");
        logDate = Full_Date;

        zoneName = TimeZoneInfo.Local.DisplayName;
        timeZone = zoneName;

        sessionKey = session.ToString();
        deviceid = SystemInfo.deviceUniqueIdentifier;

        // Uploads unless a previous upload is marked ok and the event text is empty.
        if (uploadOk == false || Event != ""
                           ) {
        
            WWWForm form = new WWWForm();
            form.AddField("apikey", apiKey);
            form.AddField("deviceid", deviceid);
            form.AddField("event", Event);
            form.AddField("gamename", gameTitle);
            form.AddField("date", Full_Date);
            form.AddField("time", Full_Time);
            form.AddField("timezone", zoneName);
            form.AddField("session", sessionKey);

            WWW www1 = new WWW(apiUrl, form);
            // The second request starts only after this one has finished.
            yield return www1;

            responseText = www1.text;
            Debug.Log ("Received LogResult: " + responseText);

            WWWForm form2 = new WWWForm();
            form2.AddField("timezone", zoneName);
            form2.AddField("Date", logDate);
            form2.AddField("Time", Full_Time);
            form2.AddField("Event", Event);
            // Sends the stored run count, not the session counter, under "Session".
            form2.AddField("Session", runs);

            WWW www2 = new WWW("http://www.stats.example/server/stats.php", form2);
            yield return www2;

            Debug.Log("Logged!");

            // Success requires no error and a response body of exactly "0"; anything else sets
            // uploadOk to false.
            if (www2.error != null || www2.text != "0") {
                Debug.Log ("Received LogResult: " + www2.text);
                Event = "Session Save FAILED";
                uploadOk = false;
            } else {
                Event = "Session Save SUCCESS";
            }
        }
    }

}
