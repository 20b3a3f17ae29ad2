/*
 * Drives the game from boot through scripted engine commands and checks what the menu, the scene
 * transition and the race scene do over simulated time. Each test boots afresh and reads objects
 * back through Find, so a reference taken before a reboot only describes the scene it came from.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FlowTests : GameTest
{
    [Fact]
    public void StartupLoadsTheMenuAndItsTransitionShowsTheLoadingScreenAndFadesTheMusic()
    {
        GameHost.Boot();
        Assert.Equal("SceneA", SceneManager.GetActiveScene().name);
        SceneTransitioner flow = Find<SceneTransitioner>();
        AudioSource music = flow.music[0];
        // Music starts quiet and is expected to fade up to near full volume within three seconds
        // of boot.
        Assert.InRange(music.volume, 0.2f, 0.4f);
        GameHost.Execute("wait 3");
        Assert.InRange(music.volume, 0.98f, 1f);

        // The loading object shows at once, but SceneA stays active for at least 0.1 s while the
        // music fades down; by 0.3 s the race scene is active and the loading object is hidden.
        GameHost.Execute("SceneTransitioner.Transition");
        GameObject loading = GameObject.Find("loading");
        Assert.NotNull(loading);
        GameHost.Execute("wait 0.1");
        Assert.Equal("SceneA", SceneManager.GetActiveScene().name);
        Assert.InRange(music.volume, 0.9f, 0.99f);
        GameHost.Execute("wait 0.2");
        Assert.Equal("Race", SceneManager.GetActiveScene().name);
        Assert.False(loading.activeInHierarchy);

        GameHost.Boot();
        GameHost.Execute("SceneTransitioner.Quit");
        Assert.True(Engine.quitting);

        GameHost.Boot();
        // A copy of the transitioner with transition_on_start set is expected to start the
        // transition by itself, so the race scene is active 0.3 s later without a command.
        Find<SceneTransitioner>().transition_on_start = true;
        Object.Instantiate(Find<SceneTransitioner>().gameObject);
        GameHost.Execute("wait 0.3");
        Assert.Equal("Race", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MenuHidesTheIdleCursorAndShowsItWhenTheMouseMoves()
    {
        GameHost.Boot();
        Assert.True(Cursor.visible);
        GameHost.Execute("wait 2.5");
        Assert.False(Cursor.visible);
        Input.MoveMouse(new Vector3(40, 0, 0));
        Engine.Step();
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void RaceCameraAndSceneryMove()
    {
        GameHost.Boot();
        RenderSettings.skybox = null;
        GameHost.Execute("scene Race");
        QualitySettings.SetQualityLevel(5, true);
        Transform drone = GameObject.Find("Drone").transform;
        Vector3 start = drone.position;
        Transform rig = Find<CameraCar>().transform;
        // A half-second shake moves the camera off the rig at 0.2 s and has ended by 2 s, when
        // their positions match again.
        Camera.main.GetComponent<CameraShake>().shakeDuration = 0.5f;
        GameHost.Execute("wait 0.2");
        Assert.NotEqual(rig.position, Camera.main.transform.position);
        GameHost.Execute("wait 1.8");
        Assert.Equal(rig.position, Camera.main.transform.position);
        Assert.NotEqual(start, drone.position);
        Assert.InRange(GameObject.Find("MovingBlock").transform.position.y, -1.2f, -0.6f);
        Assert.InRange(GameObject.Find("Windmill").transform.eulerAngles.y, 55f, 61f);
        Assert.Contains(RenderSettings.skybox.name, new[] { "day", "dusk", "night" });
        Camera camera = Camera.main;
        Assert.Same(camera.targetTexture, GameObject.Find("view").GetComponent<RawImage>().texture);
        // The render texture width follows the scaling percentage: for example, 1280 pixels at 75
        // gives 960.
        Assert.Equal(Screen.width * Find<GameData>().gameSettings.resolution_scaling / 100, camera.targetTexture.width);
        CameraQuality quality = camera.GetComponent<CameraQuality>();
        Assert.Same(quality.profile_list[2], quality.volume.profile);
        QualitySettings.SetQualityLevel(0, true);
        GameHost.Execute("wait 1");
        Assert.False(quality.volume.enabled);
        QualitySettings.SetQualityLevel(3, true);

        CameraCar cameraCar = Find<CameraCar>();
        Until(() => cameraCar.target != null);
        // The followed car is parked on its own pad, so the Simple camera's height above it is
        // measured on flat ground.
        Place(cameraCar.target.GetComponent<ArcadeCar>(), new Vector3(1000, 0, 1000));
        cameraCar.cameras = Cameras.Simple;
        GameHost.Execute("wait 3");
        Assert.Same(cameraCar.target.transform, Find<SimpleCamera>().objectToFollow);
        Assert.InRange(cameraCar.transform.position.y - cameraCar.target.transform.position.y, 7f, 9f);
    }
}
