// Stand-in for the Unity engine (UnityEngine.dll): the objects, maths and platform facts that the scripts use.
// Nothing is rendered and no physics runs; see Player.cs for the loop that calls the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // The stand-in loads no other scene, so the object simply stays.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject() { transform = AddComponent<Transform>(); }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) { Player.Add(behaviour); }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        /// <summary>
        /// This returns nothing, where Unity's StartCoroutine returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { Player.StartCoroutine(routine); }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parent;
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 forward = new Vector3(0, 0, 1);

        /// <summary>
        /// Only forward changes in this stub, which keeps no rotation; Unity's LookAt rotates the
        /// transform, and forward follows from that.
        /// </summary>
        public void LookAt(Transform target)
        {
            Vector3 to = target.position - position;
            if (to.magnitude > 0) { forward = to * (1 / to.magnitude); }
        }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Camera : Component { public float orthographicSize = 5; }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 angularVelocity;
        // No physics runs here, so nothing sleeps and there is nothing to wake.
        public void WakeUp() { }
    }

    // Stand-in for the sound device: it prints what it plays.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        /// <summary>
        /// Play sets this and nothing in the stub clears it, where Unity's turns false once the
        /// clip ends.
        /// </summary>
        public bool isPlaying;

        public void Play()
        {
            isPlaying = clip != null;
            Debug.Log("Sound device: playing " + clip?.name + " (" + clip?.bytes.Length + " bytes, " + clip?.type + ") at volume " + volume);
        }
    }

    public enum AudioType { MPEG, OGGVORBIS }

    public class AudioClip : Object
    {
        public readonly byte[] bytes;
        public readonly AudioType type;
        public AudioClip(string name, byte[] bytes, AudioType type) { this.name = name; this.bytes = bytes; this.type = type; }
    }

    public class TextAsset : Object { public byte[] bytes; }

    public class GUISkin : Object { }

    public class WaitForSeconds
    {
        internal readonly float end;
        public WaitForSeconds(float seconds) { end = Time.time + seconds; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
        public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
    }

    public struct Quaternion
    {
        internal Vector3 v;
        internal float w;

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360;
            return new Quaternion { v = axis * (float)(Math.Sin(half) / axis.magnitude), w = (float)Math.Cos(half) };
        }

        // Turns a point by the inverse rotation: p + 2w(p x u) + 2u x (u x p) with u = -v.
        internal Vector3 InverseRotate(Vector3 p)
        {
            Vector3 t = Cross(p, v) * 2;
            return p + t * w - Cross(v, t);
        }

        private static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
    }

    public struct Matrix4x4
    {
        private Vector3 translation, scale;
        private Quaternion rotation;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4 { translation = pos, rotation = q, scale = s }; }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 r = rotation.InverseRotate(p - translation);
            return new Vector3(r.x / scale.x, r.y / scale.y, r.z / scale.z);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public override string ToString() { return "(" + x + ", " + y + ", " + width + "x" + height + ")"; }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // Both ends can come back: the draw runs over [0, 1] inclusive.
        public static float Range(float min, float max) { return min + (float)(random.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min); }
        public static int Range(int min, int max) { return min < max ? random.Next(min, max) : min; }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = random.NextDouble() * 2 - 1, angle = random.NextDouble() * 2 * Math.PI, r = Math.Sqrt(1 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        /// <summary>
        /// Nothing in the stub reads this: Time.time follows the wall clock, where Unity's
        /// Time.time and WaitForSeconds scale with it.
        /// </summary>
        public static float timeScale = 1;
    }

    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer, WindowsEditor }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// The bare local application data folder here; Unity's persistentDataPath adds folders
        /// named after the company and product.
        /// </summary>
        public static string persistentDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// Fixed here; Unity reports the version set in the player settings.
        /// </summary>
        public static string version = "1.0";
        public static string loadedLevelName = "";
        /// <summary>
        /// Read once at start-up here, where Unity's reflects the connection each time it is read.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }

    // The stand-in keeps no preferences, so the default comes back.
    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue) { return defaultValue; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A hash of the machine name in this stub; Unity takes the identifier from the device or
        /// platform.
        /// </summary>
        public static readonly string deviceUniqueIdentifier = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        public static readonly string deviceModel = Environment.MachineName;
        public static readonly string operatingSystem = RuntimeInformation.OSDescription;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
