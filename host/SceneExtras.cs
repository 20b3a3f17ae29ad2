// The lobby chat, camera and scenery scripts placed in SceneA and Race.
using UnityEngine;

public static partial class Scenes
{
    static void BuildSceneAExtras(Transform canvas)
    {
    }

    static void BuildRaceExtras()
    {
    }
}
