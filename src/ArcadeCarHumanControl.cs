/*
 * Drives the locally owned networked car from player input and keeps the HUD, camera and
 * skill-check minigame in step with it. OnEnable loads match settings and key bindings, finds the
 * scene's skill check, camera and UI manager, subscribes to the skill-check results and schedules
 * three timed jobs that OnDisable cancels. Each Update clamps fuel on every copy; on the owning
 * client it then copies input into the car controller, spends fuel on jumps, cycles mode and
 * camera and refreshes the HUD. Skill-check results and kills change points, fuel and saved player
 * statistics, and OnOther tracks touched track segments to place a direction marker and aim the
 * camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;
using InControl;
using UnityEngine.UI;
using System;

public class ArcadeCarHumanControl : ArcadeCarControl
{   
    [Header("Human setup")]
    public bool debug;
    public CameraCar cameraCar;
    public UI_Manager uim;
    PlayerActions playerActions;
    /// <summary>
    /// Serialized key-binding string shared by SaveBindings and LoadBindings.
    /// </summary>
    string saveData;
    public SkillCheck sk;

    [Header("Skillcheck setup")]
    public float skillcheck_timer_min = 15f;
    public float skillcheck_timer_max = 30f;
    public float skillcheck_timer_start = 30f;

    [Header("VFX")]
    public GameObject fx_direction;

    [Header("Rendering")]
    public int car_view_distance = 100;
    /// <summary>
    /// Set true in Update whenever a car exists; DeSetAc sends its command only while this is true.
    /// </summary>
    bool player_force_spawn = true;


    /// <summary>
    /// Makes the end-of-match save happen once; warmup clears it so the next match saves again.
    /// </summary>
    bool saved;
    bool photo_mode;
    GameObject spawned_fx_direction;
    /// <summary>
    /// Segment index expected next; OnOther compares it with the touched segment to decide
    /// direction.
    /// </summary>
    int track_index;
    bool reverse;
    bool shoot;
    /// <summary>
    /// Whole seconds since the Unix epoch at the last TakeScreenshot call, used to allow at most
    /// one shot per second.
    /// </summary>
    int last_shoot;
 
    DateTime epochStart;
    GameData gd;
    /// <summary>
    /// Seconds the car has been nearly stopped; mode changes and burn messages reset it.
    /// </summary>
    float stay;

    /// <summary>
    /// Setup order matters: settings are read before the first skill check is scheduled, and
    /// playerActions exists before LoadBindings applies saved bindings to it.
    /// </summary>
    private void OnEnable()
    {


        Networkhuman = true;


        //Loading saved data
        if (!Jaltevel.GameMaster.loaded)
        {
            // The flag is checked again afterwards, so a failed load leaves the inspector defaults
            // in place.
            Jaltevel.GameMaster.load_settings();
        }
        if (Jaltevel.GameMaster.loaded)
        {
            // A missing key or failed cast stops at that field; values already assigned before it
            // are kept.
            try
            {

            skillcheck_timer_min = (float)Jaltevel.GameMaster.settings["match"]["skillcheck_timer_min"];
            skillcheck_timer_max = (float)Jaltevel.GameMaster.settings["match"]["skillcheck_timer_max"];
            skillcheck_timer_start = (float)Jaltevel.GameMaster.settings["match"]["skillcheck_timer_start"];
                
            }
            catch 
            {
                Debug.LogError("Failed to load settings");
            }
        }

        //players input control
        playerActions = PlayerActions.CreateWithDefaultBindings();

        //looking for interface manager
        sk = FindObjectOfType<SkillCheck>();
        cameraCar = FindObjectOfType<CameraCar>();
        uim = FindObjectOfType<UI_Manager>();

        //spawnig skillcheck
        Invoke("SpawnSkillCheck", UnityEngine.Random.Range(skillcheck_timer_start, skillcheck_timer_max + skillcheck_timer_start));
        if (sk != null)
        {
            // Matching RemoveListener calls in OnDisable keep a re-enabled car from subscribing
            // twice.
            sk.OnSkillCheckFail.AddListener(OnMissSkillCheck);
            sk.OnSkillCheckGreat.AddListener(OnGreatSkillCheck);
            sk.OnSkillCkeckGood.AddListener(OnGoodSkillCheck);
        }


        //loading player control keys
        LoadBindings();

        // name 
        Invoke("SetName", 2f);
        InvokeRepeating("ShowEnemy", 1f, 0.25f);

        //screenshot
        gd = FindObjectOfType<GameData>();
        if (gd != null)
        {
            shoot = gd.gameSettings.screenshot;
        }


        epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);




        //get player tada
        if (hasAuthority)
        {

            //get
            if (playerData == null)
            {

                MasterManager m = FindObjectOfType<MasterManager>();
                if (m != null)
                {
                    playerData = m.playerData;
                }
            }

            //look for prefab
            if (playerData != null)
            {
                Networkprefab_id = playerData.equiped.car_id;

                //saving globals
                playerData.total_races++;
                playerData.Save();
            }
        }

    }

    public void SyncScore()
    {
        // Sends score only from an owning client that is not also the server.
        if (hasAuthority && !isServer)
        {
        CmdSetPoints(points, kills, deaths, lives, ranking);
        }
    }


    public void DeSetAc()
    {
        if (player_force_spawn )
        {
            CmdDeSetAc();
        }
    }

    /// <summary>
    /// Sets the name immediately rather than waiting for the two-second SetName invoke.
    /// </summary>
    void OnStarLocalPlayer()
    {
        SetName();
    }


    /// <summary>
    /// Runs every 0.25 s from OnEnable; non-owners and a missing car or flow manager do nothing.
    /// </summary>
    public void ShowEnemy()
    {
        if (!hasAuthority)
        {
            return;
        }

        if (gameFlowManager != null && ac != null)
        {
            gameFlowManager.ShowAround(ac, car_view_distance);
        }

    }

    /// <summary>
    /// Every copy refreshes playerData and prefab_id from the scene's MasterManager, but only the
    /// owner writes the name and sends it to the server.
    /// </summary>
    void SetName()
    {
        MasterManager m = FindObjectOfType<MasterManager>();
        if (m != null)
        {
            playerData = m.playerData;

            if (hasAuthority)
            {
                Debug.Log("Setting new player name" + playerData.name);
                NetworkgameName = playerData.name;

                CmdSetName(gameName);
            }

            playerData = m.playerData;
            Networkprefab_id = playerData.equiped.car_id;
        }


    }




    /// <summary>
    /// Adds amount to exp and levels up once when exp exceeds level times 100; at level 3, exp must
    /// pass 300. Only a level-up triggers a save, and one call raises at most one level. The base
    /// call gets its own default, not amount.
    /// </summary>
    public override void ExtraRewards(int amount = 10)
    {
        base.ExtraRewards();

        if (playerData != null)
        {

            playerData.exp = playerData.exp + amount;
            if (playerData.exp> playerData.level*100)
            {
                playerData.level++;
                playerData.Save();

            }
        }


    }




    //startar spawnar o controle de fuel
    void SpawnSkillCheck()
    {
        if (ac != null && hasAuthority && sk != null)
        {
            sk.StartSkillCheck();
        }

        Invoke("SpawnSkillCheck", UnityEngine.Random.Range(skillcheck_timer_min, skillcheck_timer_max));
    }

    public void TakeScreenshot()
    {
        if (shoot)
        {
            // Repeated calls within the same UTC second take only one hidden shot.
            if (last_shoot != (int)(System.DateTime.UtcNow - epochStart).TotalSeconds) 
            { 
                cameraCar.photoMode.HiddenShot();  
            }
            last_shoot = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
        }
    }

    /// <summary>
    /// Owner only: adds points when enabled, counts the result and grants 3 fuel; good grants 1 and
    /// a miss removes 99.
    /// </summary>
    void OnGreatSkillCheck()
    {

        if (!hasAuthority)
        {
            return;
        }



        if (Points.enable_skillcheck_points)
        {
            Networkpoints = points + Points.great_skillcheck;
        }
        if (playerData != null)
        {
            playerData.total_skillchecks++;
            playerData.total_great++;
        }
        AddFuel(3f);
    }

    void OnMissSkillCheck()
    {
        if (!hasAuthority)
        {
            return;
        }
        if (Points.enable_skillcheck_points)
        {
            Networkpoints = points + Points.miss_skillcheck;
        }
        if (playerData != null)
        {
            playerData.total_skillchecks++;
            playerData.total_miss++;
        }
        // This pushes fuel far below zero; Update then resets anything under -0.25 to 0, emptying
        // the tank.
        AddFuel(-99f);
    }
    void OnGoodSkillCheck()
    {
        if (!hasAuthority)
        {
            return;
        }
        if (Points.enable_skillcheck_points)
        {
            Networkpoints = points + Points.good_skillcheck;
        }
        if (playerData != null)
        {
            playerData.total_skillchecks++;
            playerData.total_good++;
        }
        AddFuel(1f);
    }


    /// <summary>
    /// Undoes every invoke and listener added in OnEnable and releases the input action set.
    /// </summary>
    void OnDisable()
    {
        playerActions.Destroy();
        CancelInvoke("SpawnSkillCheck");
        CancelInvoke("SetName");
        CancelInvoke("ShowEnemy");
        if (sk != null)
        {
            sk.OnSkillCheckFail.RemoveListener(OnMissSkillCheck);
            sk.OnSkillCheckGreat.RemoveListener(OnGreatSkillCheck);
            sk.OnSkillCkeckGood.RemoveListener(OnGoodSkillCheck);
        }
    }


    /// <summary>
    /// No clamping here; Update caps the top at fuelMax on the owner and the bottom at 0 on every
    /// copy.
    /// </summary>
    public void AddFuel(float amount)
    {
        Networkfuel = fuel + amount;
    }

    void SaveBindings()
    {
        saveData = playerActions.Save();
        // Written to PlayerPrefs under "Bindings", the key LoadBindings reads; OnApplicationQuit
        // flushes it to disk.
        PlayerPrefs.SetString("Bindings", saveData);
    }
    void LoadBindings()
    {
        // Without a stored key the default bindings stay in effect.
        if (PlayerPrefs.HasKey("Bindings"))
        {
            saveData = PlayerPrefs.GetString("Bindings");
            playerActions.Load(saveData);
        }
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }



    /// <summary>
    /// Runs on the owning client, showing the mode message and restarting the slow-speed timer.
    /// </summary>
    [TargetRpc]
    public void TargetDoShowBurn(int mode)
    {
        uim.mode_text(mode);
        stay = 0;
    }
    /// <summary>
    /// Only the server sends this RPC; other copies ignore the call.
    /// </summary>
    public override void ShowBurn(int mode)
    {
        if (isServer)
        {
            TargetDoShowBurn(mode);
        }

    }

    void Update()
    {
        //detects if car is geneted, so let the game be ok
        if (ac != null)
        {
            player_force_spawn = true;
        }


        // Applied on every copy before the authority check, so a failed skill check clears fuel
        // everywhere.
        if (fuel < -0.25f)
        {
            Networkfuel = 0;
        }


        //client control--------

        if (!hasAuthority)
        {
            // Everything below handles input, camera and UI and runs only on the owning client.
            return;
        }


        //player car setup
        if (carCustomization != null)
        {
            if (playerData != null)
            {
                // Reapplies parts whenever the customization no longer matches the equipped set.
                if (carCustomization.isSet(playerData.equiped) == false)
                {
                    carCustomization.SetParts();
                    carCustomization.SavePart();
                    carCustomization.RestorePart();
                }
            }
        }

        //game start count down
        if (gameFlowManager.warmup)
        {
            // During warmup the camera locks onto the car, the save flag is cleared and input and
            // HUD updates are skipped.
            if (ac != null)
            {
                cameraCar.target = ac.gameObject;
            }
            saved = false;
            return;
        }


        //detect only one save
        if (gameFlowManager.ended)
        {
            // Saves once when the match ends; later frames see saved and skip.
            if (!saved && playerData != null)
            {
                saved = true;
                playerData.Save();
            }
        }


        // Upper clamp runs only on the owner, after the warmup return.
        if (fuel > fuelMax)
        {
            Networkfuel = fuelMax;
        }

        // controls
        if (playerActions.Mode.WasPressed && burn==false)
        {
            stay = 0;
            // Cycles 0, 1, 2 and back to 0: from 2 the step gives 3, which is above 2, so mode
            // becomes 0. Blocked while burn is set.
            Networkmode = mode + 1;

            if (mode>2)
            {
                Networkmode = 0;
            }

            CmdForceMode(mode);
            uim.mode_text(mode);
        }
        //set skillcheck
        if (sk != null)
        {
            // Mirrors the held state of the skill-check key every frame.
            if (playerActions.SkillCheck.IsPressed)
            {
                sk.input = true;
            }
            else
            {
                sk.input = false;
            }
        }

        //controls  pause
        if (playerActions.Pause.WasPressed)
        {

            // Toggles the pause menu and moves UI focus to its close button.
            uim.PauseMenu.SetActive(!uim.PauseMenu.activeSelf);
            uim.PauseClose.Select();

        }

        //cameraControl
        if (playerActions.CameraFollow.WasPressed)
        {
            // Follow toggling is disabled in mayhem races.
            if (randomRaceTrack.raceType != RandomRaceTrackV2.RaceType.mayhem)
            {
                cameraCar.follow_target = !cameraCar.follow_target;
            }
        }
        //camera control
        if (playerActions.CameraMode.WasPressed)
        {
            // Steps the enum's integer value by one; only results 1, 2 and 3 select a camera, any
            // other result leaves it unchanged. last_camera is stored as 1, 2 and 0 for those.
            int m = (int)cameraCar.cameras;
            m++;
            switch (m)
            {
                case 1:
                    cameraCar.cameras = Cameras.Smooth;
                    if (gd != null) { 
                        gd.gameSettings.last_camera = 1; 
                    }
                    break;
                case 2:
                    cameraCar.cameras = Cameras.Simple;
                    if (gd != null)
                    {
                        gd.gameSettings.last_camera = 2;
                    }
                    break;
                case 3:
                    cameraCar.cameras = Cameras.Standard;
                    if (gd != null)
                    {
                        gd.gameSettings.last_camera = 0;
                    }
                    break;
            }
        }

        //UI
        if (playerActions.Score.IsPressed || (ac==null && gameFlowManager.warmup==false)) 
        {
            // The stats table shows while Score is held, or whenever the car is missing after
            // warmup.
            uim.StatsTable.SetActive(true);
        }
        else
        {
            uim.StatsTable.SetActive(false);
        }


        //-------Client Auth

        photo_mode = cameraCar.photoMode.active;

        // Input reaches the car only when a damager exists and photo mode is off.
        if (ac != null )
        {
            if (carDamager != null && !photo_mode)
            {

                //driver assistance
                if (ac.GetSpeed() * 3.6f < 10)
                {
                    // Accumulates while below 10 after scaling speed by 3.6; more than 3 s shows
                    // message 4.
                    stay = stay + Time.deltaTime;
                    if (stay>3f)
                    {
                        uim.mode_text(4);
                    }

                }
                else
                {
                    stay = 0;
                }

                // Parkour races force flying on for the owner's car.
                if ( hasAuthority && ac.fly == false && randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.parkour)
                {
                    ac.fly = true;
                }


            // Raw input values are handed straight to the car controller each frame.
            ac.reset = playerActions.CarReset;
            ac.steer = playerActions.Steering;
            ac.speed = playerActions.Speed;
            ac.tilt = playerActions.Tilt;
            ac.roll = playerActions.Roll;

                if (playerActions.Jump.IsPressed)
                {
                    ac.jump = false;

                    // Jumping needs more than 0.1 fuel and drains deltaTime divided by
                    // fuel_regen_modif per frame, except in mode 3.
                    if (fuel > 0.1f)
                    {
                        ac.jump = true;

                        if (mode != 3)
                        {
                            Networkfuel = fuel - Time.deltaTime / fuel_regen_modif;
                        }

                        // Drains a second time in parkour, so outside mode 3 a parkour jump costs
                        // double.
                        if (randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.parkour)
                        {
                            Networkfuel = fuel - Time.deltaTime / fuel_regen_modif;
                        }

                    }
                }
                else
                {
                    ac.jump = false;
                }
                ac.handBrake = playerActions.HandBrake;

                cameraCar.target = ac.gameObject;

            }
        }





        //---ui control

        if (uim != null)
        {
            uim.hide = cameraCar.photoMode.active;
            uim.kills.text = kills.ToString();
            uim.deaths.text = deaths.ToString();
            uim.points.text = points.ToString();
            uim.progress.value = 0;
            uim.speed.text ="0 Km/h";
            uim.health.value = (float) lives / livesMax;
            if (ac == null)
            {
                uim.health.value = 0;
            }

           // Rank is the list index plus one over the player count; index 0 of 4 shows "1/4", and
           // a player missing from the list shows "0/4".
           uim.score.text =  (gameFlowManager.players.IndexOf(this)+1).ToString()  +"/"+ gameFlowManager.players.Count  ;

            //mode icons
            for (int m = 0; m < 4; m++)
            {
                // Mode 3 lights all four icons; other modes light only their own.
                if (m == mode || mode == 3)
                {
                    uim.modes[m].SetActive(true);
                }
                else
                {
                    uim.modes[m].SetActive(false);
                }
            }

            //player speed
            if (ac != null)
            {

                // Speed is scaled by 3.6 and then 1.5; a speed of 10 shows "54 Km/h".
                int s = (int)((ac.GetSpeed() * 3.6f) * 1.5f);
                uim.speed.text = s.ToString() +" Km/h";

                //set fuei
                uim.progress.value = fuel / fuelMax;
            }
        }



    }





    public override void OnOther(GameObject other)
    {
        // Every copy records the last touched segment for force_spawn before the base handler
        // runs.
        if (other.tag == segmentTag)
        {
            force_spawn = other.gameObject;
        }

        base.OnOther(other);

        if (!hasAuthority)
        {
            return;
        }


        // a is the index after the touched segment and wraps to 0 past the end. With 10 segments,
        // touching segment 9 gives a of 0 and, going forward, track_index of 1.
        int a = 0;
        for (int i = 0; i < randomRaceTrack.path.Count; i++)
        {
            if (other == randomRaceTrack.path[i].gameObject)
            {
                a = i + 1;

                // Direction comes from the previous track_index: with track_index 5, touching i=1
                // gives a=2 and 5 is not below 4, so reverse; touching i=3 gives a=4 and 5 is
                // below 6, so forward.
                if (track_index < a + 2)
                {
                    reverse = false;
                }
                else
                {
                    reverse = true;
                }

                //primary selections
                if (a > randomRaceTrack.path.Count - 1)
                {
                    a = 0;
                }
                if (a == -1)
                {
                    a = randomRaceTrack.path.Count - 1;
                }

                // Forward expects the segment after a, reverse the one before it; the checks below
                // wrap both ends.
                if (!reverse)
                {
                    track_index = a + 1;
                }
                else
                {
                    track_index = a - 1;
                }

                //corner cases
                if (track_index > randomRaceTrack.path.Count - 1)
                {
                    track_index = 0;
                }
                if (track_index == -1)
                {
                    track_index = randomRaceTrack.path.Count - 1;
                }


                // The first touch only stores the marker reference and returns, so positioning,
                // visibility and camera updates begin on the second touch.
                if (spawned_fx_direction == null)
                {
                    spawned_fx_direction = fx_direction;
                    return;
                }
                else
                {
                    spawned_fx_direction.transform.position = randomRaceTrack.path[a].gameObject.transform.position;


                }

                // The direction marker stays hidden in mayhem races.
                if (randomRaceTrack.raceType == RandomRaceTrackV2.RaceType.mayhem)
                {
                    spawned_fx_direction.SetActive(false);
                }
                else
                {
                    spawned_fx_direction.SetActive(true);
                }




                // Falls back to the first segment if index a fails.
                try
                {
                    cameraCar.follow = randomRaceTrack.path[a].gameObject;
                }
                catch 
                {
                    cameraCar.follow = randomRaceTrack.path[0].gameObject;

                }
                return;
            }
        }

    }



    public override void OnDeath(ArcadeCarControl killer)
    {
        base.OnDeath(killer);

        if (!hasAuthority)
        {
            return;
        }

        if (killer == null)
        {
            return;
        }

    }

    /// <summary>
    /// Owner only: each kill adds one to total_damage, 6 exp and a screenshot attempt.
    /// </summary>
    public override void OnKill(ArcadeCarControl victim)
    {
        base.OnKill(victim);

        if (!hasAuthority)
        {
            return;
        }

        if (victim == null)
        {
            return;
        }


        if (playerData != null)
        {
            playerData.total_damage++;
        }

        //exras
        if (playerData != null)
        {
            ExtraRewards(6);
            TakeScreenshot();
        }

    }

}
