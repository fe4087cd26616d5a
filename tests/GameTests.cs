using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The scripts keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test hosts the scripts as the game does (GameObject, AddComponent, the player loop) in a fresh HOME,
// with the proxy pointed at a port where nothing listens unless the test starts the game server stand-in.
public class GameTests
{
    private readonly string gamePath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Library/Application Support/quabeTix Games/ColorSudoku");

    public GameTests()
    {
        Environment.SetEnvironmentVariable("HOME", gamePath.Substring(0, gamePath.IndexOf("/Library")));
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
        Player.Reset();
        Screen.width = 1024;
        Screen.height = 768;
        Application.loadedLevelName = "Settings";
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GUISettingss.defaultLanguage = GUISettingss.prevLang = 0;
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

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

    private static Transform Parent(int children)
    {
        Transform parent = new GameObject().transform;
        for (int i = 0; i < children; i++)
        {
            GameObject child = new GameObject();
            child.AddComponent<Rigidbody>().isKinematic = true;
            child.transform.SetParent(parent);
        }
        return parent;
    }

    [Fact]
    public void CameraControlFitsTheScreen()
    {
        foreach ((int width, int height, float size) in new[] { (480, 800, 8f), (1024, 768, 6f) })
        {
            Screen.width = width;
            Screen.height = height;
            GameObject camera = new GameObject();
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraControl>();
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
        flight.cubes = Parent(2);
        flight.games = Parent(2);
        Rigidbody[] bodies = flight.cubes.Cast<Transform>().Concat(flight.games.Cast<Transform>()).Select(t => t.GetComponent<Rigidbody>()).ToArray();
        Vector3 glide = new Vector3(0, 0.48f, -1.5f);

        StepUntil(() => Time.time > 1);
        Vector3 early = camera.transform.position;
        StepUntil(() => Time.time > 3.8f);
        Assert.NotEqual(early, camera.transform.position);
        Assert.All(bodies, body => Assert.True(body.isKinematic));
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
    }

    [Fact]
    public void HindiFixerPutsTheVowelSignFirst()
    {
        Assert.Equal("िक", LanguageManager.HindiFixer("कि"));
        Assert.Equal("िकताब और िदन िक", LanguageManager.HindiFixer("किताब और दिन िक"));
    }
}
