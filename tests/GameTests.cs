/*
 * The tests host the game scripts on the stub player loop, one test at a time, and check what the
 * scripts write, post, play and draw. The constructor resets the static state the scripts share,
 * and StepUntil steps frames in real time until a condition holds or a time limit passes, then
 * asserts it. Tests that need the network call StartServer, which runs GameServer on a free port
 * and points HttpClient's default proxy at it. Helpers assemble songs, languages and scene parts
 * as Example does, so each test only adds the component it checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The scripts keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test hosts the scripts as the game does (GameObject, AddComponent, the player loop, the example's scene
// parts) in a fresh HOME, the proxy pointed at a port where nothing listens unless the test starts the game server.
public class GameTests
{
    private readonly string home = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// The folder the scripts are expected to use under HOME on LinuxPlayer; the asserts on Logs,
    /// Languages and Songs read from here.
    /// </summary>
    private string gamePath { get { return Path.Combine(home, "Library/Application Support/quabeTix Games/ColorSudoku"); } }

    public GameTests()
    {
        // HOME must be set before Player.Reset, which reads the user profile folder, which .NET
        // takes from HOME on Unix, to point XDG_DOCUMENTS_DIR at this test's home.
        Environment.SetEnvironmentVariable("HOME", home);
        // HttpClient.DefaultProxy is process-wide, so each test sets it again rather than inherit
        // the previous test's server.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
        Player.Reset();
        // StartMusic lowers timeScale to 0.001, and static values carry over between tests, so it
        // is restored here.
        Time.timeScale = 1;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Screen.width = 1024;
        Screen.height = 768;
        Application.loadedLevelName = "Settings";
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // LanguageManagerLoadsAndUpdatesLanguages sets defaultLanguage to 1; both statics go back
        // to 0 for the next test.
        GUISettingss.defaultLanguage = GUISettingss.prevLang = 0;
    }

    /// <summary>
    /// Binding to port 0 lets the system choose an unused port; the listener is stopped at once, so
    /// the port is free to be used again afterwards.
    /// </summary>
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static void StartServer()
    {
        int port = FreePort();
        // posts is static and filled by the server thread, hence the lock; clearing it makes
        // counts such as Count >= 3 see only this test's posts.
        lock (GameServer.posts) { GameServer.posts.Clear(); }
        GameServer.Start(port);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    /// <summary>
    /// The do-while runs at least one frame even when done already holds. The limit is wall-clock
    /// time, and the 5 ms sleep lets the stub's stopwatch advance between frames. If done is still
    /// false after the limit, the final Assert fails the test.
    /// </summary>
    private static void StepUntil(Func<bool> done, float seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        do
        {
            Player.Step();
            Thread.Sleep(5);
        }
        while (!done() && DateTime.Now < end);
        Assert.True(done());
    }

    // Once the first song is loaded, waits and songs are cut short, so that later songs come within a test.
    private static AudioSource StartMusic()
    {
        GameObject camera = new GameObject();
        AudioSource source = camera.AddComponent<AudioSource>();
        camera.AddComponent<SongPlayer>();
        StepUntil(() => source.clip != null);
        Time.timeScale = 0.001f;
        StepUntil(() => source.isPlaying);
        return source;
    }

    private static void PlayNext(AudioSource source, int songs)
    {
        for (int i = 0; i < songs; i++)
        {
            // The stub AudioSource never clears isPlaying on its own, so the test clears it as if
            // the song had ended and waits for SongPlayer to play again.
            source.isPlaying = false;
            StepUntil(() => source.isPlaying);
        }
    }

    private static LanguageManager StartLanguages()
    {
        LanguageManager languages = new GameObject().AddComponent<LanguageManager>();
        languages.langFiles = Example.BundledLanguages();
        return languages;
    }

    [Fact]
    public void CameraControlFitsTheScreen()
    {
        // Each tuple is width, height and the expected orthographic size, compared to three
        // decimal places.
        foreach ((int width, int height, float size) in new[] { (480, 800, 8f), (1024, 768, 6f) })
        {
            Screen.width = width;
            Screen.height = height;
            GameObject camera = new GameObject();
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraControl>();
            // One Step is enough: it calls Start and then Update in the same frame.
            Player.Step();
            Assert.Equal(size, camera.GetComponent<Camera>().orthographicSize, 3);
        }
    }

    [Fact]
    public void RandomCameraFliesThenReleasesTheCubes()
    {
        GameObject camera = new GameObject();
        RandomCamera flight = camera.AddComponent<RandomCamera>();
        flight._target = new GameObject().transform;
        flight.quabetixLogo = new GameObject().transform;
        flight.gameLogo = new GameObject().transform;
        flight.cubes = Example.Parent(2);
        flight.games = Example.Parent(2);
        Rigidbody[] bodies = flight.cubes.Cast<Transform>().Concat(flight.games.Cast<Transform>()).Select(t => t.GetComponent<Rigidbody>()).ToArray();
        Vector3 glide = new Vector3(0, 0.48f, -1.5f);

        StepUntil(() => Time.time > 1);
        Vector3 early = camera.transform.position;
        StepUntil(() => Time.time > 3.8f);
        Assert.NotEqual(early, camera.transform.position);
        Assert.All(bodies, body => Assert.True(body.isKinematic));
        // Taken at 3.8 s, so the last assertion needs the camera to come closer to glide between
        // 3.8 s and 4.5 s.
        float before = Vector3.Distance(camera.transform.position, glide);

        StepUntil(() => Time.time > 4.5f);
        Assert.All(bodies, body => Assert.False(body.isKinematic));
        Assert.All(bodies, body => Assert.Equal(1, body.angularVelocity.magnitude, 3));
        Assert.True(Vector3.Distance(camera.transform.position, glide) < before);
    }

    [Fact]
    public void ShellReturnsWhatTheProgramWrote()
    {
        Assert.Equal("hello\n", Shell.shell("echo", "hello"));
        // More on standard error than its pipe holds.
        Task<string> noisy = Task.Run(() => Shell.shell("sh", "-c \"head -c 100000 /dev/zero >&2; echo done\""));
        // The 10 s limit makes a call that blocks fail the test instead of stalling the run.
        Assert.True(noisy.Wait(10000));
        Assert.Equal("done\n", noisy.Result);
    }

    [Fact]
    public void HindiFixerPutsTheVowelSignFirst()
    {
        Assert.Equal("िक", LanguageManager.HindiFixer("कि"));
        // Each vowel sign after a consonant moves before it: "कि" becomes "िक" and "दि" becomes
        // "िद"; the last "िक" has the sign after a space, so it comes back unchanged.
        Assert.Equal("िकताब और िदन िक", LanguageManager.HindiFixer("किताब और दिन िक"));
    }

    [Fact]
    public void AnalytiksReportsTheStart()
    {
        StartServer();
        new GameObject().AddComponent<Analytiks>();
        // Analytiks sends three posts; the server URL-decodes each body, so "Start Game" is
        // matched with its space.
        StepUntil(() => GameServer.posts.Count >= 3);
        string[] posts = GameServer.posts.ToArray();
        Assert.Contains(posts, post => post.StartsWith("POST www.api.example/capi/playsessions.php apikey=YOUR_API_KEY&deviceid="
            + SystemInfo.deviceUniqueIdentifier + "&event=Start Game&gamename=ColorSudoku&date=") && post.EndsWith("&session=1"));
        Assert.Contains(posts, post => post.StartsWith("POST www.stats.example/server/stats.php timezone=") && post.EndsWith("&Event=Start Game&Session=0"));
        Assert.Contains(posts, post => post.StartsWith("POST www.stats.example/server/statsmobile.php strTrackingID=")
            && post.EndsWith("&strPlatform=LinuxPlayer&strScreen=1024x768&strSession=1"));
        Assert.True(Directory.Exists(Path.Combine(gamePath, "Logs")));
    }

    [Fact]
    public void LanguageManagerLoadsAndUpdatesLanguages()
    {
        StartServer();
        // With language 1 chosen, the texts asserted below are French.
        GUISettingss.defaultLanguage = 1;
        LanguageManager languages = StartLanguages();
        StepUntil(() => LanguageManager.allDone && LanguageManager.GetText("Show Hint") == "Afficher l'indice");
        // Twelve language files are saved, and the saved French file must match the server's copy
        // byte for byte.
        Assert.Equal(12, Directory.GetFiles(Path.Combine(gamePath, "Languages")).Length);
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "content/games.example/ColorSudoku/Languages/French.txt")),
            File.ReadAllBytes(Path.Combine(gamePath, "Languages/French.txt")));
        Assert.Equal("Facile", LanguageManager.GetText("Easy"));
        // A key with no translation comes back as the key itself.
        Assert.Equal("No such key", LanguageManager.GetText("No such key"));

        languages.StartCoroutine(LanguageManager.LoadLanguage(10));
        StepUntil(() => LanguageManager.loadedLang == 10);
        // The expected text is in Arabic presentation forms (U+FE80 to U+FEFC), which the
        // ArabicFixer stub produces after shaping and reversing.
        Assert.Equal("\uFE89\uFEAA\uFE98\uFE92\uFEE3", LanguageManager.GetText("Beginner"));
    }

    [Fact]
    public void ScriptsKeepTheirFilesInTheDataFolderOnAnotherPlatform()
    {
        StartServer();
        // On WindowsEditor the scripts are expected to use persistentDataPath, here home itself,
        // so the files land directly under home instead of under gamePath.
        Application.platform = RuntimePlatform.WindowsEditor;
        Application.persistentDataPath = home;
        new GameObject().AddComponent<SongPlayer>();
        new GameObject().AddComponent<Analytiks>();
        StartLanguages();
        StepUntil(() => LanguageManager.allDone && File.Exists(Path.Combine(home, "Songs/songs.txt")) && GameServer.posts.Count >= 3);
        Assert.Equal(12, Directory.GetFiles(Path.Combine(home, "Languages")).Length);
        Assert.True(Directory.Exists(Path.Combine(home, "Logs")));
    }

    [Fact]
    public void SongPlayerDownloadsSavesAndPlaysASong()
    {
        StartServer();
        // The asserted volume of 0.4 is half of this 0.8 setting.
        GUISettingss.volumeBG = 0.8f;
        AudioSource source = StartMusic();
        // The clip's name is also the file name on the server.
        byte[] served = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "content/media.example/audio", source.clip.name));
        Assert.Equal(served, source.clip.bytes);
        // The saved copy holds every byte inverted, so a served 1 is stored as 254.
        Assert.Equal(served.Select(b => (byte)~b), File.ReadAllBytes(Path.Combine(gamePath, "Songs", source.clip.name)));
        Assert.Equal(0.4f, source.volume, 3);
        // Songs go on playing, passing over the song whose name isn't a file name and the empty line after the last newline.
        PlayNext(source, 3);
    }

    [Fact]
    public void SongPlayerPlaysACachedSongOffline()
    {
        string songs = Directory.CreateDirectory(Path.Combine(gamePath, "Songs")).FullName;
        // Each line holds a song name, an artist and a number; the cached files below are named
        // after the song without spaces.
        File.WriteAllText(Path.Combine(songs, "songs.txt"), "Morning Light,quabeTix Games,180\nBlue Cells,quabeTix Games,150\nRed Rows,quabeTix Games,120");
        // Stored inverted, so the clip must come back as 1, 2, 3, as asserted below.
        File.WriteAllBytes(Path.Combine(songs, "MorningLight.ogg"), new byte[] { 254, 253, 252 });
        File.WriteAllBytes(Path.Combine(songs, "BlueCells.ogg"), new byte[] { 254, 253, 252 });
        AudioSource source = StartMusic();
        Assert.Equal(new byte[] { 1, 2, 3 }, source.clip.bytes);
        // Red Rows isn't cached: once both cached songs have played, they play again.
        PlayNext(source, 2);
    }

    [Fact]
    public void SettingsScreenTakesClicks()
    {
        // Cleared first, so the true asserted later can only come from a click.
        GUISettingss.startNewGame = false;
        LanguageManager languages = StartLanguages();
        GUISettingss settings = languages.gameObject.AddComponent<GUISettingss>();
        // Twelve null skins: the stub GUI never reads them.
        settings.skinFlags = new GUISkin[12];
        StepUntil(() => LanguageManager.allDone);
        // (702 − 552) / 200 = 0.75: with the stub's HorizontalSlider, a click 150 px into a 200 px
        // slider running from 0 to 1 gives 0.75.
        float volume = (702 - 552) / 200f;
        foreach ((float x, float y) in new[] { (350f, 440f), (242f, 738f), (702f, 364f), (600f, 434f) })
        {
            GUI.Click(x, y);
            // The stub GUI answers a queued click in the next OnGUI pass only, and a new Click
            // replaces one not yet answered, so every click gets its own frame.
            Player.Step();
        }
        // A frame with no click, so GUI.controls holds a pass drawn after all four clicks have
        // taken effect.
        Player.Step();
        Assert.Equal(3, GUISettingss.selectionLevel);
        Assert.True(GUISettingss.startNewGame);
        Assert.Equal("Facile", LanguageManager.GetText("Easy"));
        // The label now reads in French, so one of the clicks switched the language.
        Assert.Contains("Label (272, 194, 200x40) Difficulté du jeu", GUI.controls);
        Assert.Equal(volume, GUISettingss.volumeBG);
        Assert.True(GUISettingss.showHint);
    }
}
