using UnityEngine;

/// <summary>
/// Grid offset in three axes, added to a segment's x, y and z.
/// </summary>
public class Direction3
{
    public int x;
    public int y;
    public int z;

    public Direction3(int t_x, int t_y, int t_z)
    {
        x = t_x;
        y = t_y;
        z = t_z;
    }

    public Vector3 ToVector()
    {
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Touches no Unity API, so the track threads can call it.
    /// </summary>
    public System.Numerics.Vector3 ToSystemVector()
    {
        return new System.Numerics.Vector3(x, y, z);
    }
}
