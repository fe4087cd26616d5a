/*
 * Sizes the orthographic camera from the screen's aspect ratio, but never below 6.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraControl : MonoBehaviour
{
    public void Start() {
        float sizescreen = 4.8f*Screen.height/Screen.width;
        if (sizescreen < 6) { sizescreen = 6; }
        GetComponent<Camera>().orthographicSize = sizescreen;
    }
}
