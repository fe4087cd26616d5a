// Stand-in for the script runtimes that ship with Unity: Boo.Lang.Runtime and UnityScript.Lang,
// with only what the scripts call.
using System;
using System.Collections.Generic;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static bool EqualityOperator(object lhs, object rhs) { return Equals(lhs, rhs); }
    }
}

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
