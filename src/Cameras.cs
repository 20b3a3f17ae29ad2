/// <summary>
/// Camera modes in the order the CameraMode action cycles through them.
/// </summary>
public enum Cameras
{
    Standard = 0,
    Smooth = 1,
    Simple = 2
}
