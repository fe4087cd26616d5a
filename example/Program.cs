// The host's part, which Unity plays in the game: it builds the scene in code, runs level "Splash" until
// RandomCamera's flight is over, then level "Settings", stepping the player loop in real time for about 12 s.
// Clicks come from the arguments as x,y screen points, applied half a second apart once "Settings" shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Example
{
    public static void Main(string[] args)
    {
        Screen.width = 1024;
        Screen.height = 768;
        Application.loadedLevelName = "Splash";

        GameObject camera = new GameObject();
        camera.AddComponent<Camera>();
        AudioSource music = camera.AddComponent<AudioSource>();
        camera.AddComponent<CameraControl>();
        RandomCamera flight = camera.AddComponent<RandomCamera>();
        camera.AddComponent<SongPlayer>();
        flight._target = Point(0, 1.48f);
        flight.quabetixLogo = Point(0, 1.48f);
        flight.gameLogo = Point(0, 0.48f);
        flight.quabetix = Point(0, 1.48f);
        flight.cubes = Parent(4);
        flight.games = Parent(5);

        GameObject game = new GameObject();
        game.AddComponent<Analytiks>();
        game.AddComponent<LanguageManager>().langFiles = BundledLanguages();

        Queue<string> clicks = new Queue<string>(args);
        float nextClick = 0;
        while (Time.time < 12)
        {
            if (Application.loadedLevelName == "Splash" && Time.time >= 4)
            {
                Application.loadedLevelName = "Settings";
                GUISettingss settings = game.AddComponent<GUISettingss>();
                settings.skintop = settings.skinmiddle = settings.skinbottom = settings.skinrest = new GUISkin();
                settings.skinFlags = Enumerable.Range(0, 12).Select(i => new GUISkin()).ToArray();
                nextClick = Time.time + 0.5f;
            }
            if (Application.loadedLevelName == "Settings" && clicks.Count > 0 && Time.time >= nextClick)
            {
                float[] point = clicks.Dequeue().Split(',').Select(float.Parse).ToArray();
                Debug.Log("Click at " + point[0] + "," + point[1]);
                GUI.Click(point[0], point[1]);
                nextClick += 0.5f;
            }
            Player.Step();
            Thread.Sleep(16);
        }

        Console.WriteLine("The screen after " + Time.time.ToString("0.0") + " s:");
        foreach (string control in GUI.controls) { Console.WriteLine("  " + control); }
        Console.WriteLine("Music: " + (music.isPlaying ? music.clip.name : "silent") + " at volume " + music.volume);
        Console.WriteLine("Camera at " + camera.transform.position + ", orthographic size " + camera.GetComponent<Camera>().orthographicSize);
        Console.WriteLine("Cubes still kinematic: " + flight.cubes.Cast<Transform>().Any(cube => cube.GetComponent<Rigidbody>().isKinematic));
    }

    private static Transform Point(float x, float y)
    {
        Transform point = new GameObject().transform;
        point.position = new Vector3(x, y, 0);
        return point;
    }

    // The TextAssets of Languages/*.txt, as Unity hands them to LanguageManager.langFiles.
    public static TextAsset[] BundledLanguages()
    {
        return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Languages"))
            .Select(file => new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) }).ToArray();
    }

    // A parent with children that each hold a kinematic Rigidbody, as the splash scene's cubes and games.
    public static Transform Parent(int children)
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
}
