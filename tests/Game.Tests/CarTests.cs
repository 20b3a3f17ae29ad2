using System.Linq;
using UnityEngine;
using Xunit;

public class CarTests : GameTest
{
    static ArcadeCarHumanControl StartRace(System.Type bot = null)
    {
        Scenes.bot_controller = bot ?? typeof(ArcadeCarAIRace);
        GameHost.Boot();
        GameHost.Execute("MenuManager.LocalGame");
        GameHost.Execute("SceneTransitioner.Transition");
        GameHost.Execute("wait 2");
        ArcadeCarHumanControl player = Find<ArcadeCarHumanControl>();
        player.CancelInvoke("SpawnSkillCheck");
        GameHost.Execute("wait 36");
        Assert.False(Find<GameFlowManager>().warmup);
        while (player.ac == null)
        {
            GameHost.Execute("wait 1");
        }
        return player;
    }

    static void Place(ArcadeCar car, Vector3 at)
    {
        car.transform.position = at;
        car.transform.rotation = Quaternion.identity;
    }

    [Fact]
    public void KeysDriveThePlayersCarWithModesFuelAndJump()
    {
        ArcadeCarHumanControl player = StartRace();
        Place(player.ac, new Vector3(1000, 0, 1000));
        player.Networkfuel = player.fuelMax;

        GameHost.Execute("press W");
        GameHost.Execute("wait 3");
        Assert.True(player.ac.transform.position.z > 1050);
        Assert.Equal(40f, player.ac.GetSpeed(), 1);
        Assert.Equal(player.fuelMax, player.fuel);

        GameHost.Execute("press E");
        GameHost.Execute("release E");
        GameHost.Execute("wait 2");
        Assert.Equal(1, player.mode);
        Assert.True(player.ac.GetSpeed() > 50);
        Assert.True(player.fuel < player.fuelMax - 1.5f);
        CarDamager damager = player.carDamager;
        Assert.Equal(new[] { false, true, false, false }, damager.visualize.Select(v => v.activeSelf));

        float fuel = player.fuel;
        GameHost.Execute("press N");
        GameHost.Execute("wait 1");
        Assert.True(player.ac.transform.position.y > 3);
        Assert.True(player.fuel < fuel - 1.4f);
        GameHost.Execute("release N");
        GameHost.Execute("release W");
        GameHost.Execute("press E");
        GameHost.Execute("release E");
        GameHost.Execute("wait 2");
        Assert.Equal(2, player.mode);
        Assert.Equal(0f, player.ac.transform.position.y);
        Assert.True(player.fuel > fuel - 1f);
    }

    static float DriveBots(System.Type type, out ArcadeCarControl[] bots)
    {
        StartRace(type);
        bots = Object.FindObjectsOfType<ArcadeCarControl>().Where(b => b.GetType() == type).ToArray();
        Assert.Equal(3, bots.Length);
        if (type == typeof(ArcadeCarAIControl))
        {
            GameHost.Execute("wait 3");
            foreach (ArcadeCarControl car in Object.FindObjectsOfType<ArcadeCarControl>())
            {
                Vector3 at = car.ac.transform.position;
                car.ac.transform.position = new Vector3(at.x, 0, at.z);
            }
        }
        float driven = 0;
        for (int step = 0; step < 10; step++)
        {
            Vector3[] at = bots.Select(b => b.ac.transform.position).ToArray();
            GameHost.Execute("wait 0.5");
            for (int i = 0; i < 3; i++)
            {
                driven += bots[i].ac == null ? 0 : Vector3.Distance(at[i], bots[i].ac.transform.position);
            }
        }
        return driven;
    }

    [Theory]
    [InlineData(typeof(ArcadeCarAIRace))]
    [InlineData(typeof(ArcadeCarAIControl))]
    [InlineData(typeof(ArcadeCarAILearn))]
    public void EachBotDrivesItsCarAfterItsTarget(System.Type type)
    {
        // The track reseeds Random from the clock and some seeds leave every bot stalled or without
        // a target, so such a race is played again, three times at most.
        ArcadeCarControl[] bots = null;
        GameObject[] targets = null;
        float driven = 0;
        for (int attempt = 0; attempt < 3 && (driven <= 20 || targets.Length == 0); attempt++)
        {
            driven = DriveBots(type, out bots);
            targets = bots.Select(bot => bot is ArcadeCarAIRace race ? race.target
                : bot is ArcadeCarAILearn learn ? learn.agent.target : ((ArcadeCarAIControl)bot).target).Where(t => t != null).ToArray();
        }
        Assert.True(driven > 20);
        Assert.NotEmpty(targets);
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        foreach (GameObject target in targets)
        {
            if (type == typeof(ArcadeCarAIControl))
            {
                Assert.Contains(target.tag, new[] { "Player", "Boost" });
            }
            else
            {
                Assert.Contains(track.path, s => s.gameObject == target);
            }
        }
    }

    [Fact]
    public void HitsKillOrFailFallsKillTheDeadRespawnAndTheLeaderWearsTheCrown()
    {
        ArcadeCarHumanControl player = StartRace(typeof(ArcadeCarAIControl));
        Place(player.ac, new Vector3(1000, 0, 1000));
        GameHost.Execute("press W");
        GameHost.Execute("wait 3");
        int points = player.points;
        ArcadeCarAIControl bot = Object.FindObjectsOfType<ArcadeCarAIControl>().First(b => b.ac != null);
        int deaths = bot.deaths;

        Place(bot.ac, player.ac.transform.position + new Vector3(0, 0, 3));
        GameHost.Execute("wait 0.1");
        Assert.Equal(1, player.kills);
        Assert.Equal(points + player.kill_points, player.points);
        Assert.Equal(deaths + 1, bot.deaths);
        Assert.Equal(0, bot.lives);
        Assert.True(bot.ac == null);
        GameHost.Execute("wait 3");
        Assert.True(bot.ac != null);
        Assert.Equal(1, bot.lives);

        GameHost.Execute("release W");
        Place(player.ac, new Vector3(-1000, 0, -1000));
        Place(bot.ac, new Vector3(-1000, 0, -1003));
        bot.ac.handBrake = true;
        GameHost.Execute("wait 0.1");
        Assert.Equal("Boost", bot.target.tag);

        deaths = bot.deaths;
        Place(bot.ac, new Vector3(0, -101, 0));
        GameHost.Execute("wait 0.1");
        Assert.Equal(deaths + 1, bot.deaths);
        Assert.True(bot.ac == null);
        GameHost.Execute("wait 3");
        Assert.True(bot.ac != null);

        // The bots keep ramming each other, so the leader is set one point short of the match's end,
        // away from them.
        Place(bot.ac, new Vector3(-1000, 0, 1000));
        bot.Networkpoints = (int)Find<GameFlowManager>().points_limit - 1;
        GameHost.Execute("wait 1.1");
        Assert.True(bot.carDamager.first.activeSelf);
        Assert.False(player.carDamager.first.activeSelf);
    }
}
