// Stand-in for Unity's immediate-mode GUI and its renderer: nothing is drawn. Each OnGUI pass keeps its
// controls (kind, rect, text or value) for the host to print, and answers one click that the host queued.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly Matrix4x4 identity = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 0, 1)), new Vector3(1, 1, 1));
        private static Vector3? queuedClick;
        private static Vector3? click;

        public static GUISkin skin;
        public static Matrix4x4 matrix = identity;
        public static readonly List<string> controls = new List<string>();

        // The host queues a click at a screen point (pixels from the top left); the next pass answers it.
        public static void Click(float x, float y) { queuedClick = new Vector3(x, y, 0); }

        internal static void BeginPass()
        {
            matrix = identity;
            controls.Clear();
            click = queuedClick;
            queuedClick = null;
        }

        internal static void EndPass() { click = null; }

        public static void Label(Rect position, string text) { controls.Add("Label " + position + " " + text); }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            int rows = (texts.Length + xCount - 1) / xCount;
            if (Clicked(position, out Vector3 p))
            {
                int cell = (int)(p.y * rows / position.height) * xCount + (int)(p.x * xCount / position.width);
                if (cell < texts.Length) { selected = cell; }
            }
            controls.Add("SelectionGrid " + position + " [" + string.Join(", ", texts) + "] " + selected);
            return selected;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            if (Clicked(position, out Vector3 p)) { value = leftValue + (rightValue - leftValue) * p.x / position.width; }
            controls.Add("HorizontalSlider " + position + " " + value.ToString("0.00"));
            return value;
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            if (Clicked(position, out _)) { value = !value; }
            controls.Add("Toggle " + position + " " + text + " " + value);
            return value;
        }

        // The click mapped through GUI.matrix into GUI coordinates, relative to the control's rect.
        private static bool Clicked(Rect position, out Vector3 p)
        {
            p = click.HasValue ? matrix.InverseTransformPoint(click.Value) - new Vector3(position.x, position.y, 0) : new Vector3(-1, -1, 0);
            return p.x >= 0 && p.y >= 0 && p.x < position.width && p.y < position.height;
        }
    }
}
