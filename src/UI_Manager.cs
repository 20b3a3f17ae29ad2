using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD: server name, timer, warmup text, score table, pause menu, the local player's
/// stats, and a short message for the driving mode. The HUD is hidden while hide is set.
/// </summary>
public class UI_Manager : MonoBehaviour
{
    public Text server_name;
    public GameObject warmup_exta;
    public Text scoreDetail;
    public Text timer;
    public Text warmup_text;
    public int state;

    public GameObject PauseMenu;
    public Button PauseClose;
    public GameObject StatsTable;
    public bool hide;
    public GameObject hud;

    public Text kills;
    public Text deaths;
    public Text points;
    public Slider progress;
    public Text speed;
    public Slider health;
    public Text score;
    public List<GameObject> modes;

    public Text mode_message;

    const float message_time = 3f;

    bool hidden;

    // Modes 0 to 3 are named by their index; 4 is the hint shown while the car stands still.
    static readonly string[] messages = { "Normal", "Boost", "Overwrite", "Burn", "Hold W to accelerate" };

    public void mode_text(int mode)
    {
        if (mode < 0 || mode >= messages.Length)
        {
            Debug.Log("No message for mode " + mode);
            return;
        }

        if (mode_message == null)
        {
            return;
        }

        mode_message.text = messages[mode];
        mode_message.gameObject.SetActive(true);

        CancelInvoke("HideMessage");
        Invoke("HideMessage", message_time);
    }

    void Update()
    {
        if (hide != hidden)
        {
            hidden = hide;
            hud.SetActive(!hide);
        }
    }

    void HideMessage()
    {
        mode_message.gameObject.SetActive(false);
    }
}
