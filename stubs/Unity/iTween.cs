// Stand-in for iTween (a Unity tweening plug-in): PointOnPath only.
using System;
using UnityEngine;

public static class iTween
{
    // The point at percent (0 to 1) along a Catmull-Rom curve through the points,
    // the first and last point repeated as the end controls.
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        int sections = path.Length - 1;
        float at = Math.Clamp(percent, 0, 1) * sections;
        int section = Math.Min((int)at, sections - 1);
        float u = at - section;
        // iTween itself extrapolates the end controls instead.
        Vector3 a = path[Math.Max(section - 1, 0)], b = path[section], c = path[section + 1], d = path[Math.Min(section + 2, sections)];
        return ((d - a + (b - c) * 3) * (u * u * u) + (a * 2 - b * 5 + c * 4 - d) * (u * u) + (c - a) * u + b * 2) * 0.5f;
    }
}
