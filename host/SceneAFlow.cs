// SceneA's way to the race: the SceneTransitioner to Race and the LoadingScreen.
using UnityEngine;

public static partial class Scenes
{
    static void BuildSceneAFlow(Transform canvas)
    {
    }
}
