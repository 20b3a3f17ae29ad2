/*
 * Runs a networked match loop: warmup until enough cars are present, an audio countdown, a timed
 * round scored by points, then a results phase that schedules the next Reset. Start calls Reset,
 * which loads match settings, zeroes scores, regenerates the track and schedules GetPlayers every
 * second and SpawnBots after bot_timer. Once the countdown ends, GetPlayers cancels its timers and
 * starts GetRanking, GetTargets and RefreshPlayers on repeat. FixedUpdate drives the clock and,
 * when done is set by the timer or the points limit, settles stats once, removes bots and
 * schedules Reset after end_limit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using Mirror.Discovery;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;

public class GameFlowManager : NetworkBehaviour
{
    /// <summary>
    /// SyncVar fields are replicated by Mirror from the server to clients.
    /// </summary>
    [SyncVar]
    public float round_limit = 600;
    [SyncVar]
    public float round_parkour_limit = 600;
    public float points_limit = 100;
    public float end_limit = 30; //30
    [SyncVar]
    public bool warmup = true;
    [SyncVar]
    public bool done = false;
    [SyncVar]
    public int min_players = 7; //7
    [SyncVar]
    public float warmup_timer = 30; //30
    [SyncVar]
    public float bot_timer = 30; //30
    public float max_bots = 4; // 4
    public float max_players = 4;

    public UI_Manager uim;
    public ArcadeCarControl bestPlayer;
    public GameObject bot_prefab;

    public RandomRaceTrackV2 randomRaceTrack;

    public List<string> bot_names = new List<string> { "BOT", "BOTT" };
    

    /// <summary>
    /// Rebuilt by RefreshPlayers and ordered from most to fewest points; bots are included because
    /// they carry ArcadeCarControl too.
    /// </summary>
    public List<ArcadeCarControl> players;
    public string targetTag = "Player";
    public List<GameObject> targets;
    public List<GameObject> bots = new List<GameObject>();

    public string match_message = "Custom game";

    public bool debug = false;

    public List<AudioSource> countdown_audio;
    /// <summary>
    /// Index of the countdown clip in play; Reset sets it back to 0.
    /// </summary>
    private int countdown_audio_offset;

    public AudioMixer masterMixer;

    public List<GameObject> Canvas;

    public void CountdownStart()
    {
        countdown_audio[countdown_audio_offset].Play();
    }

    /// <summary>
    /// Called once a second from GetPlayers. When the current clip stops, the next one starts. True
    /// is returned as soon as the last clip begins, or once the offset is past the end. With four
    /// clips, starting the clip at index 3 returns true; with a single clip, true comes one call
    /// after it finishes.
    /// </summary>
    public bool CountdownLoop()
    {
        if (countdown_audio_offset < countdown_audio.Count)
        {
            if (!countdown_audio[countdown_audio_offset].isPlaying)
            {
                countdown_audio_offset++;
                if(countdown_audio_offset < countdown_audio.Count)
                {
                    countdown_audio[countdown_audio_offset].Play();
                }

                if (countdown_audio_offset == countdown_audio.Count - 1)
                {
                    return true;
                }
            }

            return false;
        }
        else
        {
            return true;
        }
        
    }

    /// <summary>
    /// Set in FixedUpdate so the end-of-match work runs once per match; Reset clears it.
    /// </summary>
    public bool ended = false;
    public void Reset()
    {
        Debug.Log("Race start");
        // Names are rebuilt from settings for each match; an empty result falls back to a single
        // "BOT" below.
        bot_names = new List<string>();

        done = false;
        warmup = true;
        ended = false;

        // Stops every pending Invoke and InvokeRepeating on this component, including the
        // repeating calls of the previous round.
        CancelInvoke();

        if (!Jaltevel.GameMaster.loaded)
        {
            Jaltevel.GameMaster.load_settings();
        }

        if (Jaltevel.GameMaster.loaded && !debug)
        {
            // If a key is missing or has the wrong type, the values read before the failure are
            // kept and the remaining fields keep their previous values.
            try
            {
                round_limit = Jaltevel.GameMaster.settings["match"]["lenght"];
                round_parkour_limit = Jaltevel.GameMaster.settings["match"]["parkour_lenght"];
                points_limit = Jaltevel.GameMaster.settings["match"]["max_points"];
                min_players = Jaltevel.GameMaster.settings["match"]["min_players"];
                warmup_timer = Jaltevel.GameMaster.settings["match"]["warmup"];
                bot_timer = Jaltevel.GameMaster.settings["match"]["bot_spawn_delay"];
                max_bots = Jaltevel.GameMaster.settings["match"]["max_bots"];
                max_players = Jaltevel.GameMaster.settings["match"]["max_players"];
                match_message = Jaltevel.GameMaster.settings["match"]["match_message"];

                foreach (string names in Jaltevel.GameMaster.settings["bots"]["names"].Values)
                {
                    bot_names.Add(names);
                }
            }
            catch
            {
                Debug.LogError("Failed to load settings");
            }
        }

        if (bot_names.Count == 0) 
        {
            bot_names.Add("BOT");
        }

        RefreshPlayers();
        foreach(ArcadeCarControl ac in players)
        {
            if (ac != null)
            {
                ac.points = 0;
                ac.kills = 0;
                ac.deaths = 0;
            }
        }

        randomRaceTrack = (RandomRaceTrackV2)FindObjectOfType(typeof(RandomRaceTrackV2));
        // One-second polling that drives the warmup and the countdown.
        InvokeRepeating("GetPlayers", 1, 1);
        text_base = "Looking for players";
        uim.server_name.text = match_message;
        uim.warmup_exta.SetActive(true);
        Invoke("SpawnBots", bot_timer);

        // Only the server clears the track string; clients call Generate with the string they
        // already hold.
        if (isServer)
        {
            randomRaceTrack.string_track = "";
        }
        randomRaceTrack.Generate();

        countdown_audio_offset = 0;
        countdown_start = false;
        // Keeps the normal round length so a parkour round, which overwrites round_limit, cannot
        // carry over into the next match; a finished round's limit below 0 is not kept.
        if (round_limit >= 0)
        {
            bk_limit = round_limit;
        }


        MasterManager manager = FindObjectOfType<MasterManager>();

        if(manager != null)
        {
            PlayerData data = manager.playerData;
            if (data != null)
            {
                StartCoroutine(data.Post("player_start_match", "{}"));
            }
        }
    }


    /// <summary>
    /// Prefix of the warmup status shown by FixedUpdate; SpawnBots changes it while filling slots.
    /// </summary>
    string text_base = "";
    bool countdown_start = false;
    float bk_limit;
    /// <summary>
    /// The warmup timer only ticks on seconds when at least min_players cars exist, so a value of
    /// 30 needs 30 such seconds before the countdown starts; a second with fewer cars sets the
    /// frame-rate target to 30.
    /// </summary>
    void GetPlayers()
    {
        RefreshPlayers();
        if (players.Count >= min_players)
        {
            warmup_timer -= 1;
            if (warmup_timer < 1)
            {
                if (!countdown_start)
                {
                    CountdownStart();
                    countdown_start = true;
                }
                else
                {
                    if (CountdownLoop())
                    {
                        if(randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.parkour)
                        {
                            round_limit = round_parkour_limit;
                        }
                        else
                        {
                            round_limit = bk_limit;
                        }
                        // Clears every pending Invoke on this component, including this polling
                        // and any SpawnBots retry, before the race timers start.
                        CancelInvoke();
                        warmup = false;
                        InvokeRepeating("GetRanking", 1, 1);
                        InvokeRepeating("GetTargets", 1, 1);
                        InvokeRepeating("RefreshPlayers", 15, 15);
                        Application.targetFrameRate = 240;
                    }
                }
            }
        }
        else
        {
            Application.targetFrameRate = 30;
        }
        
    }

    void RefreshPlayers()
    {
        // Sorted ascending by points and then reversed, so index 0 holds the leader.
        players = new List<ArcadeCarControl>(FindObjectsOfType<ArcadeCarControl>());
        players.Sort(new sort());
        players.Reverse();
        if (players.Count > 0)
        {
            Application.targetFrameRate = 240;
        }
        else
        {
            Application.targetFrameRate = 30;
        }
    }

    public void GetFrameRate()
    {
        Debug.Log(1f / Time.deltaTime);
    }

    /// <summary>
    /// Runs only on the server and not for parkour tracks. Retries each second until min_players
    /// cars exist, then adds bots until max_bots have been added or the car count reaches
    /// max_players; with one car, max_bots 4 and max_players 4, three bots spawn.
    /// </summary>
    void SpawnBots()
    {
        int added = 0;
        if (!isServer)
        {
            return;
        }
        
        if(randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.parkour)
        {
            return;
        }

        if (players.Count < min_players)
        {
            Invoke("SpawnBots", 1);
            return;
        }

        if(max_bots == 0)
        {
            return;
        }

        text_base = "Spawning players";

        while (added < max_bots && players.Count + added < max_players)
        {
            GameObject bot_instance = Instantiate(bot_prefab);
            // Random.Range with integers excludes the upper bound, so any listed name can be
            // picked; Reset makes sure the list is not empty.
            bot_instance.GetComponent<ArcadeCarControl>().gameName = bot_names[Random.Range(0, bot_names.Count)];
            bots.Add(bot_instance);
            NetworkServer.Spawn(bot_instance);
            added += 1;
        }
    }

    /// <summary>
    /// Runs each second during the race until done. Re-sorts the players, records the leader and
    /// rewrites the scoreboard with rank, name, points, kills and deaths, with the name highlighted
    /// for humans.
    /// </summary>
    void GetRanking()
    {
        if (done)
        {
            return;
        }

        if (players.Count == 0)
        {
            return;
        }

        players.Sort(new sort());
        players.Reverse();

        if (players[0] != null)
        {
            bestPlayer = players[0];
        }

        uim.scoreDetail.text = "";
        // Ranks come from list positions, so skipped null entries leave gaps in the numbering.
        for (int i = 0; i < players.Count; i++)
        {
            if(players[i] == null || players[i].gameObject == null)
            {
                continue;
            }
            string text = string.Format("{0}. {1} \t\t\t\t <color=#4cd137>{2}</color> \t <color=#e84118>{3}</color> \t <color=#00a8ff>{4}</color>", (i + 1), players[i].gameName, players[i].points, players[i].kills, players[i].deaths);
            if (players[i].human)
            {
                text = string.Format("{0}. <color=#e84118>{1}</color> \t\t\t\t <color=#4cd137>{2}</color> \t <color=#e84118>{3}</color> \t <color=#00a8ff>{4}</color>", (i + 1), players[i].gameName, players[i].points, players[i].kills, players[i].deaths);
            }
            if (i != players.Count - 1)
            {
                text += "\n";
            }
            uim.scoreDetail.text += text;
        }

        foreach (ArcadeCarControl ac in players)
        {
            // Comparing against the limit minus one makes reaching the limit end the round: with a
            // limit of 100, a car at 100 points sets round_limit to -1, which FixedUpdate then
            // shows as FINISH.
            if (ac.points > points_limit - 1)
            {
                round_limit = -1;
                done = true;
            }
        }

    }

    void Start()
    {
        Reset();
    }


    void GetTargets()
    {
        targets = new List<GameObject>();
        foreach (ArcadeCarControl ac in players)
        {
            if (ac == null || ac.ac == null)
            {
                continue;
            } 
            targets.Add(ac.ac.gameObject);
        }
    }

    bool first_pass = true;
    /// <summary>
    /// Hides the customization of every car farther than distance from ac and shows the rest, ac
    /// itself included at distance zero.
    /// </summary>
    public void ShowAround(ArcadeCar ac, int distance)
    {
        if (players.Count == 0)
        {
            return;
        }

        foreach (ArcadeCarControl _ac in players)
        {
            if (_ac.ac == null)
            {
                continue;
            }

            if (Vector3.Distance(_ac.ac.gameObject.transform.position, ac.gameObject.transform.position) > distance)
            {
                if (_ac.carCustomization != null)
                {
                    _ac.carCustomization.Hide();
                }
            }
            else
            {
                if (_ac.carCustomization != null)
                {
                    _ac.carCustomization.Show();
                }
            }
        }
    }

    bool canvas_set = false;
    private void FixedUpdate()
    {
        // canvas_set starts false, so the first F8 hides every listed canvas and the next F8 shows
        // them again.
        if (Input.GetKeyDown(KeyCode.F8))
        {
            foreach(GameObject gameObject in Canvas)
            {
                gameObject.SetActive(canvas_set);
            }

            canvas_set = !canvas_set;
        }
        

        // done comes from GetRanking or from the timer below; ended keeps this block to a single
        // pass per match.
        if (done && !ended)
        {
            Debug.Log("Race ended");
            ended = true;
            RefreshPlayers();
            foreach(ArcadeCarControl ac in players)
            {
                if (ac.playerData != null)
                {
                    ac.playerData.total_points += ac.points;
                    ac.playerData.total_races += 1;
                    
                }
            }
            
            // RefreshPlayers has just re-sorted the list, so index 0 is the leader, and only a
            // human leader gets the win and bonus. Ties are ordered by List.Sort, which is not
            // stable.
            if (players.Count > 0 && players[0] != null && players[0].human)
            {
                Debug.Log("Player won the race");
                players[0].ExtraRewards(100);
                if (players[0].playerData != null)
                {
                    players[0].playerData.total_wins += 1;
                    players[0].playerData.next_rewards += 1;
                }
                    
            }

            for (int i = 0; i < bots.Count; i++)
            {
                Destroy(bots[i]);
            }

            bots = new List<GameObject>();

            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = players.Count - 1; i >= 0; i--) 
            {
                if(players[i] == null)
                {
                    players.RemoveAt(i);
                }
            }

            MasterManager manager = FindObjectOfType<MasterManager>();

            if (manager != null)
            {
                PlayerData data = manager.playerData;
                if (data != null)
                {
                    StartCoroutine(data.Post("player_end_match", "{}"));
                }
            }

            // Reset runs after end_limit seconds, 30 by default, and starts the next match.
            Invoke("Reset", end_limit);
        }

        if (warmup)
        {
            uim.timer.text = "WARMUP";
            uim.warmup_text.text = text_base + " ";
            // Shows the count over min_players while waiting and over max_players once enough cars
            // are in, e.g. "Looking for players 3/7".
            uim.warmup_text.text += players.Count.ToString() + "/" + (players.Count < min_players ? min_players.ToString() : max_players.ToString());
            uim.state = 0;
            return;
        }

        uim.state = 1;

        // A negative limit comes from the points check or from the countdown below running out.
        if (round_limit < 0)
        {
            uim.timer.text = "FINISH";
            done = true;
            uim.state = 2;
            return;
        }

        uim.warmup_exta.SetActive(false);
        // Counts down in fixed steps; 125.4 seconds left displays as 02:05.
        round_limit = round_limit - Time.fixedDeltaTime;
        string mins = Mathf.Floor(round_limit / 60).ToString("00");
        string segs = Mathf.Floor(round_limit % 60).ToString("00");

        uim.timer.text = mins + ":" + segs;
    }

    /// <summary>
    /// Orders by points ascending; callers reverse the list to get a leaderboard.
    /// </summary>
    private class sort : IComparer<ArcadeCarControl>
    {
        public int Compare(ArcadeCarControl _objA,ArcadeCarControl _objB)
        {
            return _objA.points.CompareTo(_objB.points);
        }
    }
}
