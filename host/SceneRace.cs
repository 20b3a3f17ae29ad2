// The race scene, Race.
using UnityEngine;

public static partial class Scenes
{
    static void BuildRace()
    {
        BuildRaceExtras();
    }
}
