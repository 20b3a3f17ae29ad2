/*
 * Holds the player's persistent profile along with code for saving, loading, ranking, daily
 * challenges and server exchange. PlayerData keeps money, level, lifetime counters, equipped parts
 * (Equip), owned and reward items (ItemData) and the active challenges (ChallengeData). It is
 * written through SaveGame only once its loaded flag is set. Load either starts a fresh profile or
 * copies a saved one into this object, then at most once per 22 hours adds challenges and advances
 * day and reward counters, and finally recomputes challenge progress and rank. DownloadPlayer
 * fetches a profile from the game server, writes it to a file named after the save identifier in
 * the persistent data folder, and calls Load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;
using System;
using System.IO;

using SimpleHTTP;
using BayatGames.SaveGameFree;


[System.Serializable]
public class ItemData
{
    /// <summary>
    /// A plain serializable record of one item. Equip.Set reads kind, value, car_id and value_alt
    /// from it.
    /// </summary>
    public Item.Kind kind;
    public int value;
    public int car_id;
    public List<int> value_alt = new List<int>();
    public bool personal = true;
}

[System.Serializable]
public class ChallengeData
{
    /// <summary>
    /// In an active challenge these counters hold absolute targets: the player's total when the
    /// challenge was generated plus the amount required. For example, wins = 15 means the challenge
    /// completes when total_wins reaches 15.
    /// </summary>
    public int cars;
    public int wins;
    public long points;
    public int level;

    public int damage;
    public int die;
    public int challenge;
    public int races;
    public int skillchecks;
    public int good;
    public int great;
    public int reward;

    /// <summary>
    /// Completion percentage written by PlayerData.ProgressChallenges. It is not capped, so
    /// overshooting a target gives values above 100.
    /// </summary>
    public int progress;

    /// <summary>
    /// The unmodified requirement amounts from the challenge file. ProgressChallenges treats a null
    /// value as a finished challenge.
    /// </summary>
    public ChallengeData data;
    public string text = "ERROR";

    public ChallengeData() {}

    /// <summary>
    /// Copies the text and all counters but not progress or data. GenerateChallenges sets data
    /// separately.
    /// </summary>
    public ChallengeData(ChallengeData other)
    {
        this.text = other.text;
        this.cars = other.cars;
        this.wins = other.wins;
        this.points = other.points;
        this.level = other.level;
        this.damage = other.damage;
        this.die = other.die;
        this.challenge = other.challenge;
        this.races = other.races;
        this.skillchecks = other.skillchecks;
        this.good = other.good;
        this.great = other.great;
        this.reward = other.reward;
    }
}

[System.Serializable]
public class Equip
{
    public int wheels;
    public int part_front;
    public int part_midle;
    public int part_back;
    public int part_base;

    public int car_id;

    public void Set(ItemData itemData)
    {
        Set(itemData.car_id, itemData.kind, itemData.value, itemData.value_alt);
    }

    /// <summary>
    /// Always records the car id. Only the slot matching kind changes, and kinds not listed here
    /// change no slot.
    /// </summary>
    public void Set(int id, Item.Kind kind, int value = 0, List<int> value_alt = null)
    {
        car_id = id;
        switch (kind)
        {
            case Item.Kind.part_front:
                part_front = value;
                break;
            case Item.Kind.part_back:
                part_back = value;
                break;
            case Item.Kind.part_base:
                part_base = value;
                break;
            case Item.Kind.part_midle:
                part_midle = value;
                break;
            case Item.Kind.wheel:
                wheels = value;
                break;
            // A preset fills four slots from value_alt in the order front, back, middle, base, and
            // ignores value. It needs at least four entries. Wheels are left unchanged.
            case Item.Kind.preset:
                part_front = value_alt[0];
                part_back = value_alt[1];
                part_midle = value_alt[2];
                part_base = value_alt[3];
                break;
        }
    }
}

[System.Serializable]
public class PlayerData {

	public string name = "Player";
    /// <summary>
    /// The field initializer already gives each new instance a GUID. The constructor check only
    /// matters if that string is somehow empty.
    /// </summary>
    public string uuid = Guid.NewGuid().ToString();

    public int packages = 1;
    public int day = 1;

    public float money;
    public int level;
    public int exp;
    public float time;
    public int last_login;
    public int next_rewards;

    public int rank = 9999;

    public int total_wins;
    public int total_races;
    public int total_starts;
    public long total_points;
    public int total_damage;
    public int total_deaths;
    public int total_rewards;
    public int total_cars;
    public int total_segments;
    public int total_delete;
    public int total_challenges;
    public int total_skillchecks;
    public int total_great;
    public int total_good;
    public int total_miss;

    public int rank_reward;
    public int level_reward;

    public Equip equiped = new Equip();
    public List<ItemData> items = new List<ItemData>();
    public List<ItemData> rewards = new List<ItemData>();
    public List<ChallengeData> challenges = new List<ChallengeData>();

    public int bots_level;

    /// <summary>
    /// Key under which SaveGame stores this profile, and the file name DownloadPlayer writes.
    /// </summary>
    public string identifier = "PlayerData";
    /// <summary>
    /// Gates Save, so nothing is written before Load has either restored or created a profile.
    /// </summary>
    public bool loaded;

    public PlayerData()
    {
        if (String.IsNullOrEmpty(uuid))
        {
            uuid = Guid.NewGuid().ToString();
        }
        // Points SaveGame at Unity's persistent data folder before any Save or Load call.
        SaveGame.SavePath = SaveGamePath.PersistentDataPath;
    }
    public void Save()
    {
        if (loaded)
        {
            SaveGame.Save<PlayerData>(identifier, this);
        }
    }

    public void GetPlayerRank()
    {
        if (total_points < 10000)
        {
            // The rank falls as points rise, in three bands with integer division. 0 points gives
            // 9999, 5000 gives 9000 + 999 - 500 = 9499, 10000 gives 8999, 609999 gives 8000 + 999
            // - 5999 = 3000, and 610000 gives 2999.
            rank = (int)(9000 + (999 - total_points / 10));
        }
        else if(total_points < 610000)
        {
            rank = (int)(8000 + (999 - (total_points - 10000) / 100));
        }
        else
        {
            rank = (int)(2000 + (999 - (total_points - 610000) / 2000));
        }

        // In the last band the rank reaches 0 at 6,608,000 points, since (6,608,000 - 610,000) /
        // 2000 = 2999. This clamp keeps 1 as the best rank.
        if (rank < 1)
        {
            rank = 1;
        }
    }

    public void ProgressChallenges()
    {
        Debug.Log("ProgressChallenges");
        foreach (ChallengeData c in challenges)
        {
            // Stays -1 when no requirement field is positive, which marks the challenge as
            // complete further down.
            float progress = -1;
            if (c.data == null)
            {
                c.progress = 100;
                continue;
            }
            // Each check overwrites progress, so if several requirements are set, the last one
            // checked decides. For example, 5 wins generated at total_wins = 10 stores wins = 15
            // and data.wins = 5. At total_wins = 12, progress = (12 - (15 - 5)) / 5 = 0.4, or 40.
            if (c.data.cars > 0)
            {
                progress = (total_cars - ((float)c.cars - c.data.cars)) / c.data.cars;
            }
                
            if (c.data.wins > 0)
            {
                progress = (total_wins - ((float)c.wins - c.data.wins)) / c.data.wins;
            }
                
            if ((int)c.data.points > 0)
            {
                progress = (total_points - ((float)c.points - c.data.points)) / c.data.points;
            }
                
            if (c.data.level > 0)
            {
                progress = (level - ((float)c.level - c.data.level)) / c.data.level;
            }
            if (c.data.damage > 0)
            {
                progress = (total_damage - ((float)c.damage - c.data.damage)) / c.data.damage;
            }
            if (c.data.die > 0)
            {
                progress = (total_deaths - ((float)c.die - c.data.die)) / c.data.die;
            }
            if (c.data.challenge > 0)
            {
                progress = (total_challenges - ((float)c.challenge - c.data.challenge)) / c.data.challenge;
            }
            if (c.data.races > 0)
            {
                progress = (total_races - ((float)c.races - c.data.races)) / c.data.races;
            }
            if (c.data.skillchecks > 0)
            {
                progress = (total_skillchecks - ((float)c.skillchecks - c.data.skillchecks)) / c.data.skillchecks;
            }
            if (c.data.good > 0)
            {
                progress = (total_good - ((float)c.good - c.data.good)) / c.data.good;
            }
            if (c.data.great > 0)
            {
                progress = (total_great - ((float)c.great - c.data.great)) / c.data.great;
            }

            Debug.Log( progress);
            if (progress < 0)
            {
                c.progress = 100;
            }    
            else
            {
                c.progress = (int)(progress * 100);
            
            }
        }
    }

    /// <summary>
    /// Tops the challenge list up to three entries. Existing challenges are kept, so only the
    /// missing slots are filled. Unless skip is set, nothing happens if 79200 seconds (22 hours)
    /// have not passed since last_login.
    /// </summary>
    public void GenerateChallenges(bool skip = false)
    {
        Debug.Log("Generating challenges");

        DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        // Seconds since the Unix epoch, truncated to int, on the same scale as last_login.
        System.TimeSpan cur_time = System.DateTime.UtcNow - epochStart;
        if ((int)cur_time.TotalSeconds < last_login + 79200 && !skip)
        {
            return;
        }
        // Reads the challenges text asset from Resources and uses each entry under its "day" key
        // as a template. Missing fields in an entry become 0 through SimpleJSON's conversions.
        var data = Resources.Load<TextAsset>("challenges");
        if(data == null)
        {
            return;
        }
        JSONNode node = JSON.Parse(data.text);
        List<ChallengeData> list = new List<ChallengeData>();

        foreach (KeyValuePair<string, JSONNode> item in node["day"])
        {
            ChallengeData n = new ChallengeData();
            n.text = item.Value["text"];
            n.cars = item.Value["cars"];
            n.wins = item.Value["wins"];
            n.points = item.Value["points"];
            n.level = item.Value["level"];
            n.damage = item.Value["damage"];
            n.die = item.Value["die"];
            n.challenge = item.Value["challenge"];
            n.races = item.Value["races"];
            n.skillchecks = item.Value["skillchecks"];
            n.good = item.Value["good"];
            n.great = item.Value["great"];
            n.reward = item.Value["reward"];
            list.Add(n);
        }

        while (challenges.Count < 3)
        {
            // Picks a random remaining template. Each chosen template is removed from the list, so
            // one draw never yields the same template twice.
            int rr = UnityEngine.Random.Range(0, list.Count);

            if (list[rr]!= null)
            {
                ChallengeData n = new ChallengeData(list[rr]);
                // data keeps the raw requirement amounts. The copy's counters are then offset by
                // the player's current totals to turn them into absolute targets, which is the
                // form ProgressChallenges expects.
                n.data = new ChallengeData(list[rr]);

                n.cars += total_cars;
                n.wins += total_wins;
                n.points += total_points;
                n.level += level;
                n.damage += total_damage;
                n.die += total_deaths;
                n.challenge += total_challenges;
                n.races += total_races;
                n.skillchecks += total_skillchecks;
                n.good += total_good;
                n.great += total_great;

                challenges.Add(n);
                list.Remove(list[rr]);
            }
        }
    }

    public void Load()
    {
        Debug.Log("Loading player data");
        // First run with no save. A full set of challenges is created at once (skip bypasses the
        // 22-hour gate), loaded is set so that Save actually writes, and the new profile is
        // stored.
        if (!SaveGame.Exists(identifier))
        {
            if (String.IsNullOrEmpty(uuid))
            {
                uuid = Guid.NewGuid().ToString();
            }
            GenerateChallenges(true);
            Debug.Log(GetSystemInfoJson());
            loaded = true;
            Save();
            return;
        }
        // Copies the saved fields into this instance so that existing references to it see the
        // loaded profile. The rank is not copied because GetPlayerRank recomputes it at the end.
        PlayerData p = SaveGame.Load<PlayerData>(identifier, this);
        this.money = p.money;
        this.level = p.level;
        this.exp = p.exp;
        this.name = p.name;
        this.uuid = p.uuid;
        this.items = p.items;
        this.packages = p.packages;
        this.day = p.day;
        this.last_login = p.last_login;
        this.time = p.time;
        this.equiped = p.equiped;
        this.rewards = p.rewards;
        this.next_rewards = p.next_rewards;
        this.total_cars = p.total_cars;
        this.total_damage = p.total_damage;
        this.total_deaths = p.total_deaths;
        this.total_points = p.total_points;
        this.total_rewards = p.total_rewards;
        this.total_wins= p.total_wins;
        this.total_segments = p.total_segments;
        this.total_delete = p.total_delete;
        this.total_races = p.total_races;
        this.total_challenges = p.total_challenges;
        this.total_starts = p.total_starts;
        this.challenges = p.challenges;
        this.total_skillchecks = p.total_skillchecks;
        this.total_good = p.total_good;
        this.total_great = p.total_great;
        this.total_miss = p.total_miss;
        this.rank_reward = p.rank_reward;
        this.level_reward = p.level_reward;
        this.bots_level = p.bots_level;
        this.loaded = true;
        DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

        // GenerateChallenges must run before last_login is updated. It repeats this same 22-hour
        // test, and would return early if last_login were already the current time.
        if (cur_time > last_login + 79200)
        {
            GenerateChallenges();
            last_login = cur_time;
            next_rewards+=1;
            day+=1;
            Save();
        }

        // Runs on every successful load, so the progress and rank shown always reflect the totals
        // just read.
        ProgressChallenges();
        GetPlayerRank();
    }

    public IEnumerator DownloadPlayer()
    {
        Debug.Log("Downloading data from server");
        // The profile is fetched by this player's uuid.
        string endPoint = "get_player_data/" + uuid;
        Request request = new Request(String.Format("http://game-api.example:7070/api/{0}", endPoint))
            .AddHeader("x-api-key", "YOUR_API_KEY")
            .AddHeader("Content-type", "application/json");

        var http = new Client();

        // Suspends the coroutine until the request completes. It must be started with
        // StartCoroutine.
        yield return http.Send(request);

        if (http.IsSuccessful())
        {
            Response response = http.Response();

            Debug.Log("status: " + response.Status().ToString()
                + "\nbody: " + response.Body());

            // Stores the response body under the save identifier in the persistent data folder,
            // then reloads so this object picks it up.
            File.WriteAllText(Application.persistentDataPath + "/" + identifier, response.Body());
            Load();
        }
        else
        {

            Debug.LogError("error: " + http.Error());
        }
    }

    public IEnumerator Post(string endPoint, string jsonData)
    {
        Debug.Log("Sending data to server");

        // The JSON payload is wrapped together with the player's uuid before being sent as the
        // POST body.
        JaltevelPost post = new JaltevelPost(jsonData, uuid);

        Request request = new Request(String.Format("http://game-api.example:7070/api/{0}", endPoint))
            .AddHeader("x-api-key", "YOUR_API_KEY")
            .AddHeader("Content-type", "application/json")
            .Post(RequestBody.From<JaltevelPost>(post));
        var http = new Client();

        yield return http.Send(request);

        if (http.IsSuccessful())
        {
            Response response = http.Response();

            Debug.Log("status: " + response.Status().ToString()
                + "\nbody: " + response.Body());
        }
        else
        {
            Debug.LogError("error: " + http.Error());
        }
    }

    public void Upload()
    {
        Debug.Log(JsonUtility.ToJson(this));
    }

    public void Download(string uuid)
    {

    }

    /// <summary>
    /// Gathers device and graphics capabilities into a flat JSON object of string values. Several
    /// numbers are rounded down to coarse steps, for example 8100 MB of system memory becomes 128 *
    /// 63 = 8064.
    /// </summary>
    public string GetSystemInfoJson()
    {
        Dictionary<string, string> info = new Dictionary<string, string>();
        info["ScreenDPI"] = ((int)Screen.dpi).ToString();
        info["operatingSystem"] = SystemInfo.operatingSystem;
        info["processorType"] = SystemInfo.processorType;
        info["processorCount"] = SystemInfo.processorCount.ToString();
        info["systemMemorySize"] = (128 * (SystemInfo.systemMemorySize / 128)).ToString();
        info["graphicsMemorySize"] = (16 * (SystemInfo.graphicsMemorySize / 16)).ToString();
        info["graphicsDeviceName"] = SystemInfo.graphicsDeviceName;
        info["graphicsDeviceVendor"] = SystemInfo.graphicsDeviceVendor;
        info["graphicsDeviceID"] = SystemInfo.graphicsDeviceID.ToString();
        info["graphicsDeviceVendorID"] = SystemInfo.graphicsDeviceVendorID.ToString();
        info["graphicsDeviceVersion"] = SystemInfo.graphicsDeviceVersion;
        info["graphicsShaderLevel"] = SystemInfo.graphicsShaderLevel.ToString();

        int pixel = 5000;

        // The thresholds run from high to low, so the smallest threshold the fill rate is under
        // sets the step. A fill rate of 3700 passes the 40000, 10000 and 4000 checks, giving a
        // step of 500 and a reported value of 3500. Rates of 40000 and above use a step of 5000.
        if (SystemInfo.graphicsPixelFillrate < 40000)
        {
            pixel = 2000;
        }
        if (SystemInfo.graphicsPixelFillrate < 10000)
        {
            pixel = 1000;
        }
        if (SystemInfo.graphicsPixelFillrate < 4000)
        {
            pixel = 500;
        }
        if (SystemInfo.graphicsPixelFillrate < 1300)
        {
            pixel = 100;
        }
        if (SystemInfo.graphicsPixelFillrate < 200)
        {
            pixel = 20;
        }
        if (SystemInfo.graphicsPixelFillrate < 100)
        {
            pixel = 10;
        }
        info["graphicsPixelFillrate"] = (pixel * (SystemInfo.graphicsPixelFillrate / pixel)).ToString();
        info["deviceType"] = SystemInfo.deviceType.ToString();
        info["maxTextureSize"] = (512 * (SystemInfo.maxTextureSize / 512)).ToString();
        info["supports3DTextures"] = SystemInfo.supports3DTextures ? "yes" : "no";
        info["supportsComputeShaders"] = SystemInfo.supportsComputeShaders ? "yes" : "no";
        info["supportsInstancing"] = SystemInfo.supportsInstancing ? "yes" : "no";
        info["npotSupport"] = SystemInfo.npotSupport.ToString();
        info["supportsShadows"] = SystemInfo.supportsShadows ? "yes" : "no";
        info["supportsRenderTextures"] = SystemInfo.supportsRenderTextures ? "yes" : "no";
        info["supportedRenderTargetCount"] = SystemInfo.supportedRenderTargetCount.ToString();
        info["deviceModel"] = SystemInfo.deviceModel;
        info["supportsAccelerometer"] = SystemInfo.supportsAccelerometer ? "yes" : "no";
        info["supportsGyroscope"] = SystemInfo.supportsGyroscope ? "yes" : "no";
        info["supportsLocationService"] = SystemInfo.supportsLocationService ? "yes" : "no";
        info["supportsVibration"] = SystemInfo.supportsVibration ? "yes" : "no";
        info["supportsImageEffects"] = SystemInfo.supportsImageEffects ? "yes" : "no";
        // The JSON is built by hand. Each pair is followed by a comma, and the final comma is
        // trimmed before the closing brace. The dictionary is never empty, so the trim always
        // removes a comma.
        string j = "{";

        foreach (KeyValuePair<string, string> item in info)
        {
            j += "\"" + item.Key + "\":\"" + item.Value + "\",";
        }
        j = j.Substring(0, j.Length - 1);
        j += "}";
        Debug.Log(j);
        return j;
    }
}
