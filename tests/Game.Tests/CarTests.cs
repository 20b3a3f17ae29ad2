/*
 * Plays races in the booted game through GameHost commands (scene changes, key presses, waits) and
 * through single Engine.Step calls, then checks car physics, sensors, deaths and bot steering.
 * StartRace picks the bot controller type, starts a local game and returns the player's
 * controller. The tests then move cars with Place to far-off points such as (1000, 0, 1000), write
 * controller fields directly, and load tracks through RandomRaceTrackV2's private
 * LoadTrackFromString by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CarTests : GameTest
{
    /// <summary>
    /// A null bot type falls back to ArcadeCarAIRace. Scenes.bot_controller must be set before
    /// GameHost.Boot, and pending SpawnSkillCheck invokes on the player's controller are cancelled
    /// before the 36-unit wait.
    /// </summary>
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
        return PlayerInCar();
    }

    [Fact]
    public void KeysDriveThePlayersCarWithModesFuelAndJump()
    {
        ArcadeCarHumanControl player = StartRace();
        Place(player.ac, new Vector3(1000, 0, 1000));
        player.Networkfuel = player.fuelMax;
        // A Boost pickup on the segment where the car spawned burns for 5 s.
        Until(() => !player.burn);

        GameHost.Execute("press W");
        GameHost.Execute("wait 3");
        // Three seconds of throttle from z 1000 take the car past z 1050 at 40, to one decimal
        // place, with no fuel spent in the starting mode.
        Assert.True(player.ac.transform.position.z > 1050);
        Assert.Equal(40f, player.ac.GetSpeed(), 1);
        Assert.Equal(player.fuelMax, player.fuel);

        GameHost.Execute("press E");
        GameHost.Execute("release E");
        GameHost.Execute("wait 2");
        // One tap of E gives mode 1: speed above 50, more than 1.5 fuel spent in 2 s, and only the
        // second of CarDamager's four visuals shown.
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
        // A second E tap gives mode 2 with the car back at y 0. Fuel ends less than 1 under its
        // level before the jump, although the jump alone cost over 1.4. With 10 before N, fuel
        // dropped below 8.6 and must be back above 9 two seconds later.
        Assert.Equal(2, player.mode);
        Assert.Equal(0f, player.ac.transform.position.y);
        Assert.True(player.fuel > fuel - 1f);
    }

    // A loop of 12 cells that climbs a level on one side by a ramp and comes down by another on the
    // other side, as the server sends a track to its clients.
    const string Loop = "{\"segments\" : [[4,1,4],[6,1,4],[8,2,4],[10,2,4],[12,2,4],[12,2,6],[12,2,8],[10,2,8],[8,1,8],[6,1,8],[4,1,8],[4,1,6]],\"overwrite\" : [],\"cross_id\" : -1,\"split_id\" : -1}";

    [Fact]
    public void ThePlayersCarClimbsARampOfTheTrackWhichIsNoObstacle()
    {
        GameHost.Boot();
        GameHost.Execute("MenuManager.LocalGame");
        GameHost.Execute("SceneTransitioner.Transition");
        GameHost.Execute("wait 2");
        Find<GameFlowManager>().max_bots = 0;
        GameHost.Execute("wait 36");
        ArcadeCarHumanControl player = PlayerInCar();
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        typeof(RandomRaceTrackV2).GetMethod("LoadTrackFromString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(track, new object[] { Loop });
        // The car starts on the first path segment facing +x, since Euler y 90 turns
        // Vector3.forward to +x. Four readings of 100 after half a unit of wait mean no sensor
        // reports the ramp ahead.
        player.ac.transform.position = track.path[0].gameObject.transform.position;
        player.ac.transform.rotation = Quaternion.Euler(0, 90, 0);
        GameHost.Execute("wait 0.5");
        Assert.Equal(new[] { 100f, 100f, 100f, 100f }, player.detection);

        GameHost.Execute("press W");
        Until(() => player.ac.transform.position.x >= 80);
        // x 80, y 20, z 40 line up with cell [8,2,4] of Loop at ten units a cell, so the car is on
        // the raised level past the ramp.
        Assert.Equal(20f, player.ac.transform.position.y, 2);
        Assert.Equal(40f, player.ac.transform.position.z, 2);
    }

    [Fact]
    public void CarBodiesArePushedApartAndEachCarSensesTheCarsAroundIt()
    {
        ArcadeCarHumanControl player = StartRace();
        Place(player.ac, new Vector3(1000, 0, 1000));
        ArcadeCarAIRace bot = Object.FindObjectsOfType<ArcadeCarAIRace>().First(b => b.ac != null);
        Place(bot.ac, new Vector3(1001, 0, 1000));
        Engine.Step();
        Assert.True(bot.ac.transform.position.x - player.ac.transform.position.x >= 1.99f);

        // Turned alike, 2.8 apart across, the bodies do not touch and stay where they are.
        Place(player.ac, new Vector3(1000, 0, 1000));
        player.ac.transform.rotation = Quaternion.Euler(0, 45, 0);
        Place(bot.ac, new Vector3(1000, 0, 1004));
        bot.ac.transform.rotation = Quaternion.Euler(0, 45, 0);
        Engine.Step();
        Assert.Equal(4f, bot.ac.transform.position.z - player.ac.transform.position.z, 1);

        player.ac.transform.rotation = Quaternion.identity;
        Place(bot.ac, new Vector3(1000, 0, 990));
        Engine.Step();
        // With centres 10 apart on z and the bot behind the player, the player's third sensor and
        // the bot's first read 8, after rounding to one decimal; the player's other sensors read
        // 100.
        Assert.Equal(new[] { 100f, 100f, 8f, 100f }, player.detection.Select(d => (float)System.Math.Round(d, 1)));
        Assert.Equal(8f, bot.detection[0], 1);

        // After touching the player's car, the racing bot backs away at full reverse for a second.
        Place(bot.ac, player.ac.transform.position + Vector3.right);
        GameHost.Execute("wait 0.1");
        Place(bot.ac, new Vector3(1000, 0, 1030));
        GameHost.Execute("wait 0.5");
        Assert.Equal(-1f, bot.ac.speed);
    }

    [Fact]
    public void TheRacingBotsFollowTheTrackOverItsLevels()
    {
        Place(StartRace().ac, new Vector3(1000, 0, 1000));
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        // One match for the whole run: a new match lays a new track.
        Find<GameFlowManager>().points_limit = float.MaxValue;
        ArcadeCarAIRace[] bots = Object.FindObjectsOfType<ArcadeCarAIRace>();
        Assert.Equal(3, bots.Length);
        HashSet<GameObject>[] entered = bots.Select(b => new HashSet<GameObject>()).ToArray();
        // Each step adds the segment in each bot's force_spawn to that bot's set, so the sets hold
        // every segment the bots reached over 5000 steps.
        for (int step = 0; step < 5000; step++)
        {
            Engine.Step();
            for (int i = 0; i < bots.Length; i++)
            {
                entered[i].Add(bots[i].force_spawn);
            }
        }
        int levels = track.path.Select(s => s.y).Distinct().Count();
        foreach (HashSet<GameObject> segments in entered)
        {
            RandomRaceTrackV2.MapSegment[] on = track.path.Where(s => segments.Contains(s.gameObject)).ToArray();
            // Each bot must reach at least 10 segments, or all of them on a shorter path. On a
            // track with more than one height, each bot must also have been on two heights or
            // more.
            Assert.True(on.Length >= System.Math.Min(10, track.path.Count));
            Assert.True(levels == 1 || on.Select(s => s.y).Distinct().Count() > 1);
        }
    }

    [Fact]
    public void ARacingBotRespawnedOnACornerGetsOnToTheNextSegment()
    {
        Place(StartRace().ac, new Vector3(1000, 0, 1000));
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        Find<GameFlowManager>().points_limit = float.MaxValue;
        RandomRaceTrackV3 generated = new RandomRaceTrackV3();
        generated.Generate(track.width, track.height, track.depth, track.step, track.points, track.scale, track.min_distance, 1700, RandomRaceTrackV2.RaceType.race);
        // The generated segments are loaded over the track in play, in the same JSON shape as
        // Loop.
        typeof(RandomRaceTrackV2).GetMethod("LoadTrackFromString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(track, new object[] { "{\"segments\" : [" + string.Join(",", generated.segments) + "],\"overwrite\" : [],\"cross_id\" : -1,\"split_id\" : -1}" });
        ArcadeCarAIRace bot = Object.FindObjectsOfType<ArcadeCarAIRace>().First(b => b.ac != null);
        bot.OnDeath(null);
        Engine.Step();
        // A corner that turns back: the car spawned there faces its next segment, turned a little toward the previous one, not across the tile.
        int n = track.path.Count;
        // Indices wrap modulo n: with n = 20 and i = 0, the previous segment is 19 and the one two
        // ahead is 2.
        int corner = Enumerable.Range(0, n).First(i => track.path[i].corner && Vector3.Distance(track.path[(i + n - 1) % n].ToVector(), track.path[(i + 2) % n].ToVector()) < 3);
        bot.force_spawn = track.path[corner].gameObject;
        bot.track_intex = (corner + 1) % n;
        GameObject past = track.path[(corner + 2) % n].gameObject;
        // Success means force_spawn reaches the segment two past the corner within 500 steps; for
        // corner 19 of 20 the bot aims at 0 and must reach 1.
        for (int step = 0; step < 500 && bot.force_spawn != past; step++)
        {
            Engine.Step();
        }
        Assert.Equal(past, bot.force_spawn);
    }

    [Fact]
    public void AReverseLearningBotSpawnedOnACornerGetsPastThePreviousSegment()
    {
        Place(StartRace(typeof(ArcadeCarAILearn)).ac, new Vector3(1000, 0, 1000));
        Find<GameFlowManager>().points_limit = float.MaxValue;
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        int n = track.path.Count;
        // The search starts at 2 so that corner - 2 is a valid index; a corner at 5 makes segment
        // 3 the goal.
        int corner = Enumerable.Range(2, n - 2).First(i => track.path[i].corner);
        ArcadeCarAILearn bot = Object.FindObjectsOfType<ArcadeCarAILearn>().First(b => b.ac != null);
        bot.respawn_delay = 0;
        bot.OnDeath(null);
        bot.force_spawn = track.path[corner].gameObject;
        Engine.Step();
        // The next step spawns a car that, as a first car driving in reverse, takes the segment
        // before the corner as its first target.
        bot.reverse = bot.agent.reverse = true;
        bot.agent.target = null;
        int past = corner - 2;
        for (int step = 0; step < 250 && bot.agent.path_index != past; step++)
        {
            Engine.Step();
        }
        Assert.Equal(past, bot.agent.path_index);
    }

    [Theory]
    [InlineData(typeof(ArcadeCarAIControl))]
    [InlineData(typeof(ArcadeCarAILearn))]
    public void TheChasingAndTheLearningBotDriveAfterTheirTargets(System.Type type)
    {
        ArcadeCarHumanControl player = StartRace(type);
        // Only bots of exactly the given type count, not subclasses.
        ArcadeCarControl[] bots = Object.FindObjectsOfType<ArcadeCarControl>().Where(b => b.GetType() == type).ToArray();
        Assert.Equal(3, bots.Length);
        if (type == typeof(ArcadeCarAIControl))
        {
            // The chasing bot takes a target at its own height: the cars meet on one parking place.
            Until(() => bots.All(b => b.ac != null));
            Place(player.ac, new Vector3(1000, 0, 1000));
            for (int i = 0; i < 3; i++)
            {
                // The bots go to (970, 0, 1030), (1000, 0, 1050) and (1030, 0, 1070), between
                // about 42 and 76 units from the player.
                Place(bots[i].ac, new Vector3(1000 + 30 * i - 30, 0, 1030 + 20 * i));
            }
        }
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        HashSet<GameObject> targets = new HashSet<GameObject>();
        float driven = 0;
        for (int step = 0; step < 10; step++)
        {
            ArcadeCar[] cars = bots.Select(b => b.ac).ToArray();
            Vector3[] at = cars.Select(c => c == null ? Vector3.zero : c.transform.position).ToArray();
            GameHost.Execute("wait 0.5");
            for (int i = 0; i < 3; i++)
            {
                // A bot adds distance only if it has the same car before and after the wait; a car
                // that died or respawned adds 0.
                driven += cars[i] == null || bots[i].ac != cars[i] ? 0 : Vector3.Distance(at[i], cars[i].transform.position);
            }
            // A chasing bot may kill its target, so the targets are taken while they live.
            targets.UnionWith(bots.Select(bot => bot is ArcadeCarAILearn learn ? learn.agent.target : ((ArcadeCarAIControl)bot).target).Where(t => t != null));
        }
        Assert.True(driven > 20);
        Assert.NotEmpty(targets);
        if (type == typeof(ArcadeCarAIControl))
        {
            // With the settings' minimum of targets at 2, each bot still picks one of the cars.
            ArcadeCarControl[] drivers = bots.Append(player).Where(b => b.ac != null).ToArray();
            for (int i = 0; i < drivers.Length; i++)
            {
                // The cars are set in a row at z 1040, 20 apart on x, and each living bot's target
                // is cleared so that the next step picks a new one.
                Place(drivers[i].ac, new Vector3(1000 + 20 * i, 0, 1040));
            }
            foreach (ArcadeCarAIControl bot in bots.Where(b => b.ac != null))
            {
                bot.targets_amount_min = 2;
                bot.target = null;
            }
            Engine.Step();
            Assert.All(bots.Where(b => b.ac != null), b => Assert.Equal("Player", ((ArcadeCarAIControl)b).target.tag));
        }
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
        // Placed 3 ahead of the moving player, the bot dies within 0.1: the player gains one kill
        // and kill_points, and the bot loses its car and its lives until it respawns within 3 with
        // 1 life.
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
        // Dropping the car to y -101 counts as a death within 0.1, and the car respawns within 3
        // as after a hit.
        bot.ac.transform.position = new Vector3(0, -101, 0);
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
        // CarDamager.first is shown on the leading bot's car and hidden on the player's.
        Assert.True(bot.carDamager.first.activeSelf);
        Assert.False(player.carDamager.first.activeSelf);
    }
}
