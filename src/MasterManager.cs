/*
 * Keeps PlayerData across scene loads, loads the shared settings once, reports system info, and
 * hides the mouse cursor after three seconds without movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class MasterManager : MonoBehaviour
{
    public PlayerData playerData = new PlayerData();
    public RandomRaceTrackV2.RaceType raceType;
    Coroutine co_HideCursor;

    void Update()
    {
        // co_HideCursor stays set after the coroutine finishes, so hiding starts once per still
        // period and is reset only when the mouse moves.
        if (Input.GetAxis("Mouse X") == 0 && Input.GetAxis("Mouse Y") == 0)
        {
            if (co_HideCursor == null)
            {
                co_HideCursor = StartCoroutine(HideCursor());
            }
        }
        else
        {
            if (co_HideCursor != null)
            {
                StopCoroutine(co_HideCursor);
                co_HideCursor = null;
                Cursor.visible = true;
            }
        }
    }

    IEnumerator HideCursor()
    {
        yield return new WaitForSeconds(3);
        Cursor.visible = false;
    }

    void Start()
    {
        // Player data is loaded before the system info is posted from it.
        playerData.Load();
        DontDestroyOnLoad(this);
        if (!Jaltevel.GameMaster.loaded)
        {
            Jaltevel.GameMaster.load_settings();
        }
        StartCoroutine(playerData.Post("player_system", playerData.GetSystemInfoJson()));
    }

    public void ActivateBase()
    {
        MenuManager manager = GameObject.FindObjectOfType<MenuManager>();
        if (manager != null)
        {
            manager.ActivateBase();
        }
    }
}
