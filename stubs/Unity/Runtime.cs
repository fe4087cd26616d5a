// Stand-in for UnityScript.Lang, the UnityScript runtime that ships with Unity, with only what the scripts call.
using System.Collections.Generic;

namespace UnityScript.Lang
{
    public class Array
    {
        private readonly List<object> items = new List<object>();

        public int length { get { return items.Count; } }
        public object this[int index] { get { return items[index]; } set { items[index] = value; } }
        public void Add(object value) { items.Add(value); }
        public void Clear() { items.Clear(); }
    }

    public static class UnityBuiltins
    {
        public static int parseInt(string value) { return int.Parse(value); }
    }
}
