/*
 * Checks the race scene: hosting and joining, the server row, track generation and its rebuild on
 * a client, bot waypoint logic, the match cycle, and the in-race keys, skill checks, screenshots
 * and name plates. Play boots the menu, runs commands and makes the transition. Track waits for a
 * generated path. Started goes on until warmup is over and parks the player's car away from the
 * track. Saved reads the profile back from disk to confirm what a match end wrote.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using BayatGames.SaveGameFree;
using Jaltevel;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : GameTest
{
    static void Play(params string[] lines)
    {
        GameHost.Boot();
        foreach (string line in lines)
        {
            GameHost.Execute(line);
        }
        GameHost.Execute("SceneTransitioner.Transition");
        GameHost.Execute("wait 1");
    }

    static RandomRaceTrackV2 Track()
    {
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        Stopwatch clock = Stopwatch.StartNew();
        // Polls on wall-clock time as well as engine steps and gives up after 30 seconds,
        // returning the track even if its path is still null.
        while (track.path == null && clock.Elapsed.TotalSeconds < 30)
        {
            System.Threading.Thread.Sleep(2);
            Engine.Step();
        }
        return track;
    }

    static ArcadeCarHumanControl Started(params string[] lines)
    {
        Play(lines.Append("MenuManager.LocalGame").ToArray());
        Track();
        // 36 seconds covers the warmup; the match test sees it still running at 30.5 s and
        // finished by 36 s.
        GameHost.Execute("wait 36");
        ArcadeCarHumanControl player = PlayerInCar();
        // Off the track, the bots racing along it cannot ram the player's car.
        Place(player.ac, new Vector3(1000, 0, 1000));
        return player;
    }

    [Fact]
    public void LocalGameHostsAndJoinConnectsToTheMenuHost()
    {
        Play("MenuManager.LocalGame");
        // A local game is both server and client, and the local player's control has authority.
        Assert.True(NetworkServer.active && NetworkClient.active);
        Assert.True(Find<ArcadeCarHumanControl>().hasAuthority);

        Play("MenuManager.ChangeHostAddr 127.0.0.5", "MenuManager.JoinGame");
        Assert.True(NetworkClient.active && !NetworkServer.active);
        Assert.Equal("127.0.0.5", Find<NetworkManager>().networkAddress);
        // A join with no server listening leaves the client without a player control.
        Assert.Null(Find<ArcadeCarHumanControl>());
    }

    [Fact]
    public void TheServerRowPicksAServerToJoinAndARaceStartedFirstStartsFromSettings()
    {
        GameHost.Boot();
        ServerListItem row = Find<ServerListItem>();
        Assert.Equal(("Custom game", "4", "localhost", "7777"), (row.sever_name.text, row.max_players.text, row.host, row.port));
        GameMaster.server["host"] = "127.1.2.3";
        // Connect resets the host to the row's own value, overwriting the one written just before.
        GameHost.Execute("ServerListItem.Connect");
        Assert.Equal("localhost", (string)GameMaster.server["host"]);
        GameHost.Execute("SceneTransitioner.Transition");
        GameHost.Execute("wait 1");
        Assert.True(NetworkClient.active && !NetworkServer.active);

        GameHost.Boot("Race");
        Assert.True(NetworkClient.active && !NetworkServer.active);
        Assert.Equal(("localhost", 7777, "Custom game"), (Find<NetworkManager>().networkAddress, Find<TelepathyTransport>().port, Find<UI_Manager>().server_name.text));

        GameMaster.load_settings();
        GameMaster.start_server = true;
        // With start_server set, booting straight into the race runs a server without a client or
        // local player.
        GameHost.Boot("Race");
        GameMaster.load_settings();
        Assert.True(NetworkServer.active && !NetworkClient.active);
        Assert.Null(Find<ArcadeCarHumanControl>());
    }

    [Fact]
    public void ServerLaysAClosedTrackOfEachTypeThatAClientRebuildsFromTheString()
    {
        string layout = null;
        Vector3[] cells = null;
        for (int type = 0; type < 3; type++)
        {
            Play("MenuManager.SetGameType " + type, "MenuManager.LocalGame");
            RandomRaceTrackV2 track = Track();
            Assert.Equal((RandomRaceTrackV2.RaceType)type, track.raceType);
            // Music object number type is active for the chosen type.
            Assert.True(track.music[type].activeSelf);
            Assert.True(track.path.Count > 4);
            Assert.All(track.path, s => Assert.Equal("Segment", s.gameObject.tag));
            // Each cell is paired with the next and the last with the first, so fewer than 3 units
            // between every pair means a closed loop.
            Assert.All(track.path.Zip(track.path.Skip(1).Append(track.path[0])), p => Assert.True(Vector3.Distance(p.First.ToVector(), p.Second.ToVector()) < 3));
            // Only mayhem (type 1) has a crossing.
            Assert.Equal(type == 1, track.cross_id >= 0);
            layout = track.string_track;
            cells = track.path.Select(s => s.ToVector()).ToArray();
        }

        Play("MenuManager.JoinGame");
        RandomRaceTrackV2 client = Find<RandomRaceTrackV2>();
        // A joined client has no path until string_track is set, and then builds one within 0.1 s.
        Assert.Null(client.path);
        client.string_track = layout;
        GameHost.Execute("wait 0.1");
        Assert.Equal(cells, client.path.Select(s => s.ToVector()));
        // Each segment sits at its cell times the track scale.
        Assert.All(client.path, s => Assert.Equal(s.ToVector() * client.scale, s.gameObject.transform.position));

        // A mayhem track of three waypoints branches at its crossing, which the path passes again
        // where the branch starts.
        RandomRaceTrackV3 branched = new RandomRaceTrackV3();
        branched.Generate(client.width, client.height, client.depth, client.step, 3, client.scale, client.min_distance, 1700, RandomRaceTrackV2.RaceType.mayhem);
        // Builds the string in the format the client reads: segments, an empty overwrite list,
        // cross_id and split_id.
        client.string_track = "{\"segments\" : [" + string.Join(",", branched.segments) + "],\"overwrite\" : [],\"cross_id\" : " + branched.cross_id + ",\"split_id\" : " + branched.split_id + "}";
        GameHost.Execute("wait 0.1");
        Assert.True(client.split_id > 0);
        Assert.Same(client.path[client.cross_id], client.path[client.split_id]);
        Assert.Equal(branched.path.Select(s => s.ToVector()), client.path.Select(s => s.ToVector()));
    }

    [Fact]
    public void TheGeneratorPutsTheWaypointsOfATrackOnDifferentLevels()
    {
        GameHost.Boot("Race");
        RandomRaceTrackV2 scene = Find<RandomRaceTrackV2>();
        for (int seed = 1700; seed < 1720; seed++)
        {
            RandomRaceTrackV3 track = new RandomRaceTrackV3();
            track.Generate(scene.width, scene.height, scene.depth, scene.step, scene.points, scene.scale, scene.min_distance, seed, RandomRaceTrackV2.RaceType.race);
            // Every seed from 1700 to 1719 must give waypoints at more than one height.
            Assert.True(track.path.Select(s => s.y).Distinct().Count() > 1);
        }
    }

    [Fact]
    public void ABotDrivingBackOverTheMayhemCrossingWrapsToTheEndOfThePath()
    {
        Started("MenuManager.SetGameType 1");
        RandomRaceTrackV2 track = Find<RandomRaceTrackV2>();
        Assert.Equal(0, track.cross_id);
        GameObject last = track.path[track.path.Count - 1].gameObject;
        ArcadeCarAIRace bot = Find<ArcadeCarAIRace>();
        bot.reverse = true;
        // Driving in reverse across waypoints 2, 1 and 0 of a path crossing at 0 makes the bot
        // target the last waypoint, and staying on waypoint 0 does the same.
        bot.OnOther(track.path[2].gameObject);
        bot.OnOther(track.path[1].gameObject);
        bot.OnOther(track.path[0].gameObject);
        Assert.Same(last, bot.target);
        bot.target = track.path[0].gameObject;
        bot.OnOtherStay(track.path[0].gameObject);
        Assert.Same(last, bot.target);
    }

    [Fact]
    public void MatchWarmsUpFillsWithBotsCountsDownRanksEndsRewardsAndRestarts()
    {
        Play("MenuManager.LocalGame");
        GameFlowManager flow = Find<GameFlowManager>();
        UI_Manager uim = Find<UI_Manager>();
        // Stops the player's skill checks so that they do not change points during the match.
        Find<ArcadeCarHumanControl>().CancelInvoke("SpawnSkillCheck");
        Assert.Equal("WARMUP", uim.timer.text);
        // Only the local player is present, out of four places.
        Assert.Equal("Looking for players 1/4", uim.warmup_text.text);
        GameHost.Execute("wait 30.5");
        // After 30.5 s the three empty places are filled by bots, and the countdown is playing.
        Assert.Equal(3, Object.FindObjectsOfType<ArcadeCarAIRace>().Length);
        Assert.True(flow.warmup);
        Assert.Contains(flow.countdown_audio, a => a.isPlaying);
        GameHost.Execute("wait 5.5");
        Assert.False(flow.warmup);
        // The round timer is expected to read 08 or 09 minutes right after warmup.
        Assert.Matches("^0[89]:[0-9]{2}$", uim.timer.text);

        ArcadeCarHumanControl player = Find<ArcadeCarHumanControl>();
        ArcadeCarControl bot = Find<ArcadeCarAIRace>();
        bot.points = 50;
        GameHost.Execute("wait 1.5");
        // The bot with 50 points leads, and the table has one line per car.
        Assert.StartsWith("1. " + bot.gameName + " ", uim.scoreDetail.text);
        Assert.Equal(4, uim.scoreDetail.text.Split('\n').Length);

        PlayerData profile = player.playerData;
        int races = profile.total_races;
        // 100 points ends the match, counting a race, a win and a pending reward, and Saved
        // confirms that these were written to disk.
        player.points = 100;
        GameHost.Execute("wait 1.5");
        Assert.True(flow.done);
        Assert.Equal("FINISH", uim.timer.text);
        Assert.Equal((races + 1, 1, 1), (profile.total_races, profile.total_wins, profile.next_rewards));
        Assert.True(profile.total_points >= 100);
        Assert.True(profile.exp >= 100);
        Assert.Equal((profile.total_races, profile.total_wins, profile.total_points, profile.next_rewards, profile.exp), Saved());
        GameHost.Execute("wait 1");
        // Bots are gone one second after the finish; about 30 s later a new warmup starts.
        Assert.Empty(Object.FindObjectsOfType<ArcadeCarAIRace>());

        GameHost.Execute("wait 30");
        Assert.True(flow.warmup);
        Assert.Equal("WARMUP", uim.timer.text);
        GameHost.Execute("wait 36");
        long total = profile.total_points;
        foreach (ArcadeCarAIRace each in Object.FindObjectsOfType<ArcadeCarAIRace>())
        {
            each.points = 30;
        }
        player.points = 7;
        System.Collections.Generic.List<ArcadeCarControl> ranked = flow.players;
        // Waits for a new players list, which signals a re-ranking, then one more step for the
        // HUD; with 7 against 30 the player is 4/4.
        Until(() => flow.players != ranked);
        Engine.Step();
        Assert.Equal("4/4", uim.score.text);
        player.points = 99;
        // Briefly gives the player the lead to see bestPlayer follow, then drops back so that a
        // bot wins.
        Until(() => flow.bestPlayer == player);
        player.points = 7;
        // A tiny round limit ends the round within 0.1 s; the saved totals show one more race, no
        // new win and seven more points.
        flow.round_limit = 0.01f;
        GameHost.Execute("wait 0.1");
        Assert.Equal(2, uim.state);
        Assert.IsType<ArcadeCarAIRace>(flow.players[0]);
        Assert.Equal((races + 2, 1, total + 7, 1, profile.exp), Saved());

        // In debug mode the next match keeps the round length instead of the finished one's.
        flow.debug = true;
        Until(() => flow.warmup);
        Until(() => !flow.warmup);
        Engine.Step();
        Assert.False(flow.done);
    }

    [Fact]
    public void ADedicatedServerWithoutPlayersEndsItsRoundAndStartsTheNext()
    {
        // Settings are edited before the boot so that the server starts with no players and no
        // bots, and with warmup and match length of 1.
        GameMaster.load_settings();
        GameMaster.local_game = false;
        GameMaster.start_server = true;
        GameMaster.settings["match"]["min_players"] = 0;
        GameMaster.settings["match"]["max_bots"] = 0;
        GameMaster.settings["match"]["warmup"] = 1;
        GameMaster.settings["match"]["lenght"] = 1;
        GameHost.Boot("Race");
        GameMaster.load_settings();
        GameFlowManager flow = Find<GameFlowManager>();
        Until(() => flow.done);
        Assert.Empty(flow.players);
        Until(() => flow.warmup);
        Assert.False(flow.done);
    }

    static (int, int, long, int, int) Saved()
    {
        PlayerData saved = SaveGame.Load<PlayerData>("PlayerData", null);
        return (saved.total_races, saved.total_wins, saved.total_points, saved.next_rewards, saved.exp);
    }

    [Fact]
    public void KeysDriveTheHudPauseCameraScoreTableSkillChecksAndScreenshots()
    {
        ArcadeCarHumanControl player = Started("GameData.ToggleScreenshot true");
        UI_Manager uim = Find<UI_Manager>();
        CameraCar cameraCar = Find<CameraCar>();
        GameHost.Execute("press W");
        GameHost.Execute("wait 1");
        Assert.True(int.Parse(uim.speed.text.Split(' ')[0]) > 0);
        Assert.EndsWith("/4", uim.score.text);
        Assert.Equal("0", uim.kills.text);
        Assert.Equal(1f, uim.health.value);
        Assert.Equal(player.ac.gameObject, cameraCar.target);
        Assert.True(Vector3.Distance(cameraCar.transform.position, player.ac.transform.position) < 10);
        GameHost.Execute("release W");

        GameHost.Execute("press Escape");
        Assert.True(uim.PauseMenu.activeSelf);
        GameHost.Execute("release Escape");
        uim.PauseClose.onClick.Invoke();
        Assert.False(uim.PauseMenu.activeSelf);
        GameHost.Execute("press Tab");
        Assert.True(uim.StatsTable.activeSelf);
        GameHost.Execute("release Tab");
        GameHost.Execute("press V");
        GameHost.Execute("release V");
        GameHost.Execute("press F");
        GameHost.Execute("release F");
        Assert.Equal(Cameras.Smooth, cameraCar.cameras);
        Assert.False(cameraCar.follow_target);
        GameHost.Execute("press P");
        GameHost.Execute("release P");
        Assert.True(cameraCar.photoMode.active && uim.hide && !uim.hud.activeSelf);
        GameHost.Execute("press P");
        GameHost.Execute("release P");
        Assert.False(cameraCar.photoMode.active || uim.hide || !uim.hud.activeSelf);

        SkillCheck sk = Find<SkillCheck>();
        int points = player.points;
        // A check may already have run during warmup.
        (int great, int miss) = (player.playerData.total_great, player.playerData.total_miss);
        // The first check is left to run out without input, which empties fuel; the second is
        // answered with Q just as the needle reaches the zone.
        Until(() => sk.panel.activeSelf);
        Until(() => !sk.panel.activeSelf);
        Assert.InRange(player.fuel, 0f, 0.1f);
        Until(() => sk.panel.activeSelf && sk.needle.value >= sk.zone.value - 0.02f);
        GameHost.Execute("press Q");
        GameHost.Execute("release Q");
        Assert.False(sk.panel.activeSelf);
        // The points grow by one miss and one great, and fuel is refilled to at least 3.
        Assert.Equal(points + Points.miss_skillcheck + Points.great_skillcheck, player.points);
        Assert.Equal((great + 1, miss + 1), (player.playerData.total_great, player.playerData.total_miss));
        Assert.True(player.fuel >= 3f);

        // A kill with screenshots enabled shows the photo HUD within two steps and writes one file
        // to the Screenshots folder.
        player.carDamager.OnKill.Invoke(Find<ArcadeCarAIRace>());
        Engine.Step();
        Engine.Step();
        Assert.True(cameraCar.photoMode.hud.activeSelf);
        Assert.Single(Directory.GetFiles(Path.Combine(dataDir, "Screenshots")));

        // Another player's car on this host starts no skill checks here.
        player.CancelInvoke("SpawnSkillCheck");
        // Short timers are set before the other player's car is made, so it would start a check
        // within the 100 steps below if it started any.
        GameMaster.settings["match"]["skillcheck_timer_start"] = 0;
        GameMaster.settings["match"]["skillcheck_timer_max"] = 1;
        ArcadeCarHumanControl other = Object.Instantiate(Find<NetworkManager>().playerPrefab).GetComponent<ArcadeCarHumanControl>();
        GameMaster.load_settings();
        Until(() => other.ac != null);
        Place(other.ac, new Vector3(1100, 0, 1000));
        for (int i = 0; i < 100; i++)
        {
            Engine.Step();
            Assert.False(sk.panel.activeSelf);
        }
    }

    [Fact]
    public void InARaceWithoutASkillCheckTheKeysStillDriveTheCar()
    {
        GameHost.Boot();
        GameHost.Execute("MenuManager.LocalGame");
        GameHost.Execute("SceneTransitioner.Transition");
        Until(() => SceneManager.GetActiveScene().name == "Race");
        // The skill check object is turned off before the track is generated.
        Find<SkillCheck>().gameObject.SetActive(false);
        Track();
        GameHost.Execute("wait 36");
        ArcadeCarHumanControl player = PlayerInCar();
        Place(player.ac, new Vector3(1000, 0, 1000));
        GameHost.Execute("press W");
        GameHost.Execute("wait 1");
        // Place set the car at z 1000 with no rotation, so more than 5 units of travel on +z in
        // one second shows that W drives it forward.
        Assert.True(player.ac.transform.position.z > 1005);
    }

    [Fact]
    public void NamePlatesShowNameAndRankAndHideTheLocalPlayersOwn()
    {
        ArcadeCarHumanControl player = Started();
        GameHost.Execute("wait 1");
        NamePlate own = player.ac.GetComponent<NamePlate>();
        Assert.False(own.canvas.gameObject.activeSelf);
        // The player's own plate is hidden but still carries the name in its colour tag.
        Assert.Equal("<color=#e84118>" + player.gameName + "</color>", own.gameName.text);
        ArcadeCarAIRace bot = Object.FindObjectsOfType<ArcadeCarAIRace>().First(b => b.ac != null);
        // A bot is moved 20 units to the side, and ShowEnemy is expected to show its plate after
        // one step.
        bot.ac.transform.position = player.ac.transform.position + Vector3.right * 20;
        player.ShowEnemy();
        Engine.Step();
        NamePlate plate = bot.ac.GetComponent<NamePlate>();
        Assert.True(plate.canvas.gameObject.activeSelf);
        Assert.Equal(bot.gameName, plate.gameName.text);
        Assert.Equal(bot.ranking.ToString(), plate.ranking.text);
    }
}
