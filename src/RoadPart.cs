using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefab variants of one road kind; the track cycles through them tile by tile.
/// </summary>
[System.Serializable]
public class RoadPart
{
    public List<GameObject> data;
}
