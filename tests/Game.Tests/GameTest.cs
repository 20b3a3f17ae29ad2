using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh data folder and a freshly started game, as the start builds it.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // Puts a car at rest on a solid pad of its own, a parking place away from the track.
    protected static void Place(ArcadeCar car, Vector3 at)
    {
        BoxCollider pad = new GameObject("pad").AddComponent<BoxCollider>();
        pad.center = at + new Vector3(0, -0.5f, 0);
        pad.size = new Vector3(1000, 1, 1000);
        car.transform.position = at;
        car.transform.rotation = Quaternion.identity;
        car.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // The player once warmup is over, as soon as a car of its own stands on the track.
    protected static ArcadeCarHumanControl PlayerInCar()
    {
        Assert.False(Find<GameFlowManager>().warmup);
        ArcadeCarHumanControl player = Find<ArcadeCarHumanControl>();
        while (player.ac == null)
        {
            GameHost.Execute("wait 1");
        }
        return player;
    }

    protected static void Until(System.Func<bool> done)
    {
        for (int i = 0; i < 5000 && !done(); i++)
        {
            Engine.Step();
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        Scenes.bot_controller = typeof(ArcadeCarAIRace);
        Directory.Delete(dataDir, true);
    }
}
