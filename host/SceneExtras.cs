// The lobby chat, camera and scenery scripts placed in SceneA and Race.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The Main Camera tag lets Camera.main find this camera.
    /// </summary>
    static void BuildSceneAExtras(Transform canvas)
    {
        Node("Chat").AddComponent<Chat>();
        GameObject camera = Node("Main Camera");
        camera.tag = "MainCamera";
        View(camera.AddComponent<Camera>(), canvas);
    }

    static void BuildRaceExtras()
    {
        // Expects BuildRace to have made the tagged Camera a child of the CameraCar rig, so
        // SimpleCamera is added to the rig, not the camera. It must run after that rig exists,
        // which is why BuildRace calls it last.
        Camera camera = Camera.main;
        SimpleCamera simple = camera.transform.parent.gameObject.AddComponent<SimpleCamera>();
        simple.active = true;
        simple.offsetFreeCam = new Vector3(0, 6, -3);
        camera.gameObject.AddComponent<CameraShake>();
        View(camera, GameObject.Find("Canvas").transform);
        RandomShake drone = Node("Drone").AddComponent<RandomShake>();
        // The drone shakes within a 40 by 40 square around the origin, from -20 to 20 on x and z,
        // at a maximum speed of 0.05.
        drone.velocidadMax = 0.05f;
        drone.xMin = drone.zMin = -20;
        drone.xMax = drone.zMax = 20;
        Node("MovingBlock").AddComponent<MovingBlock>().amplitude = 4;
        Node("Windmill").AddComponent<Rotator>().speed = 30;
    }

    /// <summary>
    /// Gives a camera a RawImage on the canvas to render into, three post-processing profiles, and
    /// a SkyBox with day, dusk and night materials.
    /// </summary>
    static void View(Camera camera, Transform canvas)
    {
        camera.gameObject.AddComponent<CameraResolution>().rawImage = Ui<RawImage>("view", canvas);
        CameraQuality quality = camera.gameObject.AddComponent<CameraQuality>();
        quality.volume = camera.gameObject.AddComponent<PostProcessVolume>();
        quality.profile_list = new List<PostProcessProfile>();
        for (int i = 0; i < 3; i++)
        {
            quality.profile_list.Add(ScriptableObject.CreateInstance<PostProcessProfile>());
        }
        Node("SkyBox").AddComponent<SkyBox>().skyBox = new[] { new Material { name = "day" }, new Material { name = "dusk" }, new Material { name = "night" } };
    }
}
