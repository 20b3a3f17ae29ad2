/*
 * Keeps the player's options in one GameSettings object, stored with SaveGameFree under the
 * identifier key. Start creates defaults and swaps in the stored copy when one exists. It then
 * pushes the values into the toggles, sliders and mixer, and fills the resolution and quality
 * dropdowns from what the platform reports. Each UI handler writes its change into gameSettings
 * and saves at once, so the saved copy follows every edit.
 */
using UnityEngine;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Examples;
using BayatGames.SaveGameFree.Serializers;
using UnityEngine.UI;
using UnityEngine.Audio;

public class GameData : MonoBehaviour
{
    public GameObject resolution;
    public GameObject quality;
    public GameObject settings;
    public GameObject LogDebug;
    public GameObject FPSCounter;
    public AudioMixer masterMixer;
    public Text scaleValue;
    public Slider scale;
    public Slider volume;
    public Toggle fullscreen;
    public Toggle debug;
    public Toggle rearView;
    public Toggle radarView;
    public GameSettings gameSettings;
    public string identifier = "GameData";
    public Button settings_close;
    // Start is called before the first frame update
    void Start()
    {
        // The defaults stay in use when nothing was saved under identifier.
        gameSettings = new GameSettings();
        if (SaveGame.Exists(identifier))
        {
            Load();
        }

        fullscreen.isOn = gameSettings.fullscreen;
        debug.isOn = gameSettings.debug;
        rearView.isOn = gameSettings.rearview;
        radarView.isOn = gameSettings.radarview;

        // The slider works in steps of 25; a stored scaling of 100 shows as slider value 4,
        // matching the multiply in ScaleChange.
        scale.value = gameSettings.resolution_scaling / 25;
        scaleValue.text = gameSettings.resolution_scaling.ToString();

        Resolution[] resolutions = Screen.resolutions;
        Dropdown drp = resolution.GetComponent<Dropdown>();
        drp.ClearOptions();
        
        // Options are added in the order of Screen.resolutions, so an option's index equals the
        // array index, which ChangeResolution relies on. When several entries share the current
        // width and height, as happens at different refresh rates, the last one wins the
        // selection.
        foreach (Resolution res in resolutions)
        {
            Dropdown.OptionData item = new Dropdown.OptionData();
            item.text = res.width + "x" + res.height;

            drp.options.Add(item);

            if (Screen.width == res.width && Screen.height == res.height)
            {
                drp.value = drp.options.Count - 1;
            }
        }

        string[] quality_names = QualitySettings.names;
        Dropdown drp_quality = quality.GetComponent<Dropdown>();
        drp_quality.ClearOptions();

        foreach (string name in quality_names)
        {
            Dropdown.OptionData quality_data = new Dropdown.OptionData();
            quality_data.text = name;

            drp_quality.options.Add(quality_data);
        }

        // Quality options follow QualitySettings.names, so the dropdown index is the quality level
        // itself.
        drp_quality.value = QualitySettings.GetQualityLevel();

        // Natural log times 20: a volume of 1 gives 0 on the mixer, 0.5 gives about -13.9, and
        // lower values go further negative.
        masterMixer.SetFloat("MasterVolume", Mathf.Log(gameSettings.volume) * 20);
        volume.value = gameSettings.volume;
    }

    public void ChangeVolume(Slider change)
    {
        masterMixer.SetFloat("MasterVolume", Mathf.Log(change.value) * 20f);
        gameSettings.volume = change.value;
        Save();
    }

    public void ShowSettings()
    {
        settings.SetActive(true);
        settings_close.Select();
    }

    public void Quit()
    {
        Save();
        Application.Quit();
    }

    public void ChangeResolution(Dropdown change)
    {
        Resolution[] resolutions = Screen.resolutions;
        // Reads Screen.resolutions again and indexes it by the dropdown value, relying on the
        // option order built in Start; the current fullscreen flag is kept.
        Screen.SetResolution(resolutions[change.value].width, resolutions[change.value].height, gameSettings.fullscreen);
        gameSettings.height = resolutions[change.value].height;
        gameSettings.width = resolutions[change.value].width;

        Save();
    }

    public void ChangeQuality(Dropdown change)
    {
        QualitySettings.SetQualityLevel(change.value, true);
        gameSettings.preset = change.value;

        Save();
    }

    public void ToggleScreenshot(Toggle change)
    {
        gameSettings.screenshot = change.isOn;
        Save();
    }

    public void ToggleRear(Toggle change)
    {
        gameSettings.rearview = change.isOn;
        Save();
    }

    public void ToggleRadar(Toggle change)
    {
        gameSettings.radarview = change.isOn;
        Save();
    }

    public void ToggleDebug(Toggle change)
    {
        gameSettings.debug = change.isOn;
        FPSCounter.SetActive(gameSettings.debug);
        LogDebug.SetActive(gameSettings.debug);
        Save();
    }

    public void ToggleFullScreen(Toggle change)
    {
        gameSettings.fullscreen = change.isOn;
        // Keeps the current width and height and changes only the fullscreen mode.
        Screen.SetResolution(Screen.width, Screen.height, gameSettings.fullscreen);
        Save();
    }

    public void ScaleChange(Slider change)
    {
        // The cast applies to change.value before the multiply, so a slider at 3.7 is stored as
        // 75.
        gameSettings.resolution_scaling = (int)change.value * 25;
        scaleValue.text = ((int)change.value * 25).ToString();
        Save();
    }

    public void SetSettings()
    {
        QualitySettings.SetQualityLevel(gameSettings.preset, true);
        Screen.SetResolution(gameSettings.width, gameSettings.height, gameSettings.fullscreen);
        
    }

    #region Save methods
    
    public void Save()
    {
        // The path is set before every save so the data goes to the persistent data folder.
        SaveGame.SavePath = SaveGamePath.PersistentDataPath;
        SaveGame.Save<GameSettings>(identifier, gameSettings);
    }

    public void Load()
    {
        gameSettings = SaveGame.Load<GameSettings>(identifier, new GameSettings());
    }

    #endregion
}
