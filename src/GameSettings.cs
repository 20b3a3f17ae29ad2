/*
 * Serializable container of display, audio, camera and debug options plus a host name, with
 * defaults such as a 1024 by 768 window.
 */
using UnityEngine;

[System.Serializable]
public class GameSettings
{
    public int width = 1024;
    public int height = 768;
    public int resolution_scaling = 100;
    public int preset;
    public bool fullscreen;
    public float volume = 1f;
    public bool rearview = true;
    public bool radarview = true;
    public bool debug;
    public bool screenshot;
    public int last_camera;
    public string host = "localhost";
}
