/*
 * Plays background music that survives scene loads. Start chooses a per-platform song folder and
 * file extension, then runs PlaySongs. PlaySongs waits out the Splash scene and fetches a base URL
 * and a song list through GetSongsInfo, falling back to offline mode on failure, timeout or a
 * connection other than local network. It then repeatedly calls GetNewSong and plays the result.
 * The coroutines coordinate through the shared status string: empty while working, then "loaded",
 * "failed", "downloading" (clip ready) or "playing". Songs are cached in the folder with every
 * byte bitwise inverted.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using UnityScript.Lang;

[Serializable]
public class SongPlayer : MonoBehaviour
{
    private string audioURL = "http://media.example/audio/colorsudokuurl.txt";

    private string ext = ".ogg";

    private string gameName = "ColorSudoku";

    private bool offline;

    /// <summary>
    /// Lines already chosen. It is cleared once its count equals the number of list lines, so lines
    /// repeat only after a full cycle.
    /// </summary>
    private UnityScript.Lang.Array playedSongs = new UnityScript.Lang.Array();

    /// <summary>
    /// Becomes a backslash only on the Windows player; every file path is built as songspath +
    /// separator + name.
    /// </summary>
    private string separator = "/";


    private string song;

    private string songfilename;

    private string songspath;

    private string songs = string.Empty;

    private string songsURL = "http://media.example/audio/colorsudokusongs.txt";

    private string status = string.Empty;

    /// <summary>
    /// Seconds taken from the third comma field of the chosen line; PlaySongs waits this long after
    /// starting playback.
    /// </summary>
    private float tduration;

    /// <summary>
    /// Base URL downloaded from audioURL; a song's file name is appended to it to fetch the song.
    /// </summary>
    private string theurl;

    private WWW www;

    public virtual void Awake()
    {
        UnityEngine.Object.DontDestroyOnLoad(this.transform.gameObject);
    }

    public virtual void Start()
    {
        // Mobile players use mp3 files and a different base-URL source.
        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer))
        {
            this.ext = ".mp3";
            this.audioURL = "http://media.example/audio/ccolorsudokuurl.txt";
        }
        this.songspath = Application.persistentDataPath + "/Songs";
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            this.songspath = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/") + this.gameName + "/Songs";
            if (!Directory.Exists(this.songspath))
            {
                Directory.CreateDirectory(this.songspath);
            }
        }
        this.offline = false;
        this.separator = "/";
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            this.songspath = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/") + this.gameName + "/Songs";
            if (!Directory.Exists(this.songspath))
            {
                Directory.CreateDirectory(this.songspath);
            }
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            this.songspath = (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Caches") + "/") + this.gameName + "/Songs";
            if (!Directory.Exists(this.songspath))
            {
                Directory.CreateDirectory(this.songspath);
            }
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            this.songspath = Application.persistentDataPath + "/Songs";
            if (!Directory.Exists(this.songspath))
            {
                Directory.CreateDirectory(this.songspath);
            }
        }
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // The Windows player keeps songs beside its data folder, converts the path to
            // backslashes and marks the folder hidden.
            string datapath = (Application.dataPath);
            datapath = datapath.Replace("/", "\\");
            this.songspath = datapath + "\\Songs";
            this.separator = "\\";
            Directory.CreateDirectory(this.songspath);
            File.SetAttributes(this.songspath, File.GetAttributes(this.songspath) | FileAttributes.Hidden);
        }
        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            this.songspath = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/") + this.gameName + "/Songs";
            if (!Directory.Exists(this.songspath))
            {
                Directory.CreateDirectory(this.songspath);
            }
        }
        // Covers platforms not handled above, which keep the persistent-data default.
        if (!Directory.Exists(this.songspath))
        {
            Directory.CreateDirectory(this.songspath);
        }
        this.StartCoroutine(this.PlaySongs());
    }

    public virtual IEnumerator PlaySongs()
    {
        while (Application.loadedLevelName == "Splash")
        {
            yield return new WaitForSeconds((1 * Time.timeScale));
        }
        this.StartCoroutine(this.GetSongsInfo());
        float starttime = Time.time;
        // Waits up to 10 × timeScale seconds for GetSongsInfo to set a status; with timeScale 1
        // that is 10 seconds.
        while ((this.status == string.Empty) && ((Time.time - starttime) < (10 * Time.timeScale)))
        {
            yield return null;
        }
        if ((this.status == "failed") || ((Time.time - starttime) >= (10 * Time.timeScale)))
        {
            this.offline = true;
        }
        // Any reachability other than local network, including carrier data, forces the cached
        // songs to be used.
        if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            this.offline = true;
        }
        this.StartCoroutine(this.GetNewSong());
        // GetNewSong clears status on entry, so this waits until it reports "failed" or
        // "downloading".
        while (this.status == string.Empty)
        {
            yield return null;
        }
        if (this.status == "failed")
        {
            yield break;
        }
        while (true)
        {
            // Once a clip is ready, playback waits 3 seconds and starts only if background volume
            // is above zero. If the volume is zero, status stays "downloading" and the check
            // repeats. After playing for the song's duration, the next song is fetched.
            if ((this.song != string.Empty) && (this.status == "downloading"))
            {
                yield return new WaitForSeconds((3 * Time.timeScale));
                if (GUISettingss.volumeBG > 0)
                {
                    this.GetComponent<AudioSource>().Play();
                    this.status = "playing";
                    yield return new WaitForSeconds((this.tduration * Time.timeScale));
                    this.StartCoroutine(this.GetNewSong());
                }
            }
            yield return null;
        }
    }

    public virtual void Update()
    {
        if (Application.loadedLevelName == "Settings")
        {
            // Volume tracks the setting live only in the Settings scene, at half the slider value.
            this.GetComponent<AudioSource>().volume = (GUISettingss.volumeBG * 0.5f);
        }
    }

    public virtual IEnumerator GetSongsInfo()
    {
        this.song = string.Empty;
        this.songfilename = string.Empty;
        this.tduration = 0;
        // The first request yields the base URL and the second the song list. Either error sets
        // "failed".
        WWW urlsongs = new WWW(this.audioURL);
        yield return urlsongs;
        if (!string.IsNullOrEmpty(urlsongs.error))
        {
            this.status = "failed";
            yield break;
        }
        this.theurl = urlsongs.text;
        WWW getsongs = new WWW(this.songsURL);
        yield return getsongs;
        if (!string.IsNullOrEmpty(getsongs.error))
        {
            this.status = "failed";
            yield break;
        }
        this.songs = getsongs.text;
        // The list is cached as songs.txt so offline mode can reuse it. An empty list counts as
        // failure.
        File.WriteAllBytes((this.songspath + this.separator) + "songs.txt", getsongs.bytes);
        if (this.songs != string.Empty)
        {
            this.status = "loaded";
        }
        else
        {
            this.status = "failed";
        }
    }

    public virtual IEnumerator GetNewSong()
    {
        this.status = string.Empty;
        string[] soundsplit;
        string song;
        string[] songsplit;
        string songname;
        if (this.offline)
        {
            // Offline play needs the cached list and at least three files in the folder; otherwise
            // status becomes "failed".
            if (File.Exists((this.songspath + this.separator) + "songs.txt"))
            {
                this.www = new WWW(("file://" + this.songspath + this.separator) + "songs.txt");
                yield return this.www;
                this.songs = this.www.text;
            }
            else
            {
                this.status = "failed";
                yield break;
            }
            if (Directory.GetFiles(this.songspath).Length < 3)
            {
                this.status = "failed";
                yield break;
            }
        }
        // Picks a random line. Its first comma field without spaces plus the extension gives the
        // file name. For example, "Blue Sky,1,180" gives "BlueSky.ogg" and a duration of 180.
        soundsplit = this.songs.Split(new char[] { '\n' });
        song = soundsplit[UnityEngine.Random.Range(0, soundsplit.Length)];
        songsplit = song.Split(new char[] { ',' });
        songname = songsplit[0].Replace(" ", string.Empty);
        this.songfilename = songname + this.ext;
        if (this.offline)
        {
            // Rerolls while the line was already played or its file is not cached. Uncached lines
            // are marked as played so they are skipped, and the marks are cleared once every line
            // is marked. Each reroll yields a frame.
            while ((this.played(song)) || (this.offline && !File.Exists((this.songspath + this.separator) + this.songfilename)))
            {
                if (!this.played(song))
                {
                    this.playedSongs.Add(song);
                }
                if (soundsplit.Length == this.playedSongs.length)
                {
                    this.playedSongs.Clear();
                }
                song = soundsplit[UnityEngine.Random.Range(0, soundsplit.Length)];
                songsplit = song.Split(new char[] { ',' });
                songname = songsplit[0].Replace(" ", string.Empty);
                this.songfilename = songname + this.ext;
                yield return null;
            }
        }
        else
        {
            // Online, only already-played lines are rerolled, since missing files can be
            // downloaded.
            while (this.played(song))
            {
                song = soundsplit[UnityEngine.Random.Range(0, soundsplit.Length)];
                songsplit = song.Split(new char[] { ',' });
                songname = songsplit[0].Replace(" ", string.Empty);
                this.songfilename = songname + this.ext;
                yield return null;
            }
        }
        this.playedSongs.Add(song);
        if (soundsplit.Length == this.playedSongs.length)
        {
            this.playedSongs.Clear();
        }
        this.song = songsplit[0];
        // Lines with fewer than three fields, such as an empty trailing line, are skipped by
        // restarting on the next frame.
        if (songsplit.Length < 3)
        {
            yield return null;
            this.StartCoroutine(this.GetNewSong());
            yield break;
        }
        this.tduration = UnityBuiltins.parseInt(songsplit[2]);
        // Rejecting names with path parts keeps reads and writes inside the Songs folder.
        if (!this.IsPlainFileName(this.songfilename))
        {
            yield return null;
            this.StartCoroutine(this.GetNewSong());
            yield break;
        }
        if (!File.Exists((this.songspath + this.separator) + this.songfilename))
        {
            // Uncached songs come straight from the server; SaveSong stores an inverted copy in
            // the background.
            this.www = new WWW(this.theurl + this.songfilename);
            yield return this.www;
            this.StartCoroutine(this.SaveSong());
        }
        else
        {
            // Cached files are stored inverted, so each byte is inverted back into a Temp file.
            // That file is loaded through a file URL and then deleted.
            this.www = new WWW(("file://" + this.songspath + this.separator) + this.songfilename);
            yield return this.www;
            byte[] soundbytes = this.www.bytes;
            for (int i = 0; i < soundbytes.Length; i++)
            {
                soundbytes[i] = (byte) ~soundbytes[i];
            }
            File.WriteAllBytes(((this.songspath + this.separator) + "Temp") + this.ext, soundbytes);
            this.www = new WWW((("file://" + this.songspath + this.separator) + "Temp") + this.ext);
            yield return this.www;
            File.Delete(((this.songspath + this.separator) + "Temp") + this.ext);
        }
        // The clip is created with 3D off and streaming on. Any other extension leaves status
        // empty.
        if (this.ext == ".mp3")
        {
            this.GetComponent<AudioSource>().clip = this.www.GetAudioClip(false, true, AudioType.MPEG);
        }
        else if (this.ext == ".ogg")
        {
            this.GetComponent<AudioSource>().clip = this.www.GetAudioClip(false, true, AudioType.OGGVORBIS);
        }
        else
        {
            yield break;
        }
        this.GetComponent<AudioSource>().volume = (GUISettingss.volumeBG * 0.5f);
        // Signals PlaySongs that a clip is assigned and ready to play.
        this.status = "downloading";
        yield break;
    }

    public virtual bool played(System.Object song)
    {
        // Linear scan comparing with Equals; the result is true if any stored line matches.
        bool isplayed = false;
        for (int n = 0; n < this.playedSongs.length; n++)
        {
            if (Equals(this.playedSongs[n], song))
            {
                isplayed = true;
            }
        }
        return isplayed;
    }

    public virtual IEnumerator SaveSong()
    {
        byte[] soundbytes;
        // Polls the download every half second, then writes the inverted bytes only if there was
        // no error and the name is plain.
        while (!this.www.isDone)
        {
            yield return new WaitForSeconds((0.5f * Time.timeScale));
        }
        soundbytes = this.www.bytes;
        for (int i = 0; i < soundbytes.Length; i++)
        {
            soundbytes[i] = (byte) ~soundbytes[i];
        }
        if (string.IsNullOrEmpty(this.www.error) && this.IsPlainFileName(this.songfilename))
        {
            File.WriteAllBytes((this.songspath + this.separator) + this.songfilename, soundbytes);
        }
        yield break;
    }

    private bool IsPlainFileName(string name)
    {
        // Rejects null or empty names, invalid file-name characters and slashes, and any name that
        // Path.GetFileName would shorten. For example, "../a.ogg" fails on its slash.
        return !string.IsNullOrEmpty(name)
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && name.IndexOfAny(new char[] { '/', '\\' }) < 0
            && name == Path.GetFileName(name);
    }
}
