/*
 * Drives the main menu. On start it reads player data from the persistent MasterManager and fills
 * the name, level, rank and host labels. Buttons set the network mode flag in Jaltevel.GameMaster,
 * the host address, the race type and the user name. SubmitCode grants fixed item sets for known
 * codes and saves them. Update switches between mouse and controller handling: with the cursor
 * shown, dragging rotates the displayed car; with it hidden, some button is always kept selected.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuManager : MonoBehaviour
{
    public GameObject sever_prefab;
    public GameData gameData;
    public GameObject premium;
    public MasterManager masterManager;
    public Text hostAddr;
    public Text username;
    public GameObject success;
    public Button play;
    public GameObject base_menu;
    public Text level;
    public Text rank;
    public GameObject car_holder;
    /// <summary>
    /// The same object as masterManager.playerData, so changes made through either one are seen by
    /// both.
    /// </summary>
    PlayerData playerData;

    void Start()
    {
        gameData = GameObject.FindObjectOfType<GameData>();
        masterManager = GameObject.FindObjectOfType<MasterManager>();
        playerData = masterManager.playerData;
        StartCoroutine(playerData.Post("player_online", JsonUtility.ToJson(playerData)));
        hostAddr.text = gameData.gameSettings.host;
        // Local play is the default until JoinGame clears it.
        Jaltevel.GameMaster.local_game = true;
        username.text = playerData.name;
        level.text = playerData.level.ToString();
        // Called before rank is read, so the label shows whatever value it sets.
        playerData.GetPlayerRank();
        rank.text = playerData.rank.ToString();


    }

    public void Quit()
    {
        gameData.Quit();
    }

    public void Settings()
    {
        gameData.ShowSettings();
    }
    public void ListServers()
    {
    }

    /// <summary>
    /// Codes are compared exactly, including case. Each known code appends items to
    /// playerData.items and saves them; the codes are distinct, so at most one block runs per call.
    /// </summary>
    public void SubmitCode(Text code)
    {
        Debug.Log(code.text);
        ShopManager shopManager = GameObject.FindObjectOfType<ShopManager>();
        if (code.text == "thunder")
        {
            ItemData itemData = new ItemData();
            itemData.kind = Item.Kind.preset;
            // The -1, -1, -1, base layout matches an original car's preset in Item.Generate, and
            // car 4 with base 21 is one of the pairs that Item.GenerateName names directly.
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(21);
            itemData.car_id = 4;

            masterManager.playerData.items.Add(itemData);

            success.SetActive(true);
            // The granted car is equipped at once, and the shop is told to show it.
            masterManager.playerData.equiped.Set(itemData);
            masterManager.playerData.Save();
            shopManager.EnableEquiped();
        }
        if (code.text == "sparrow")
        {
            ItemData itemData = new ItemData();
            itemData.kind = Item.Kind.preset;
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(20);
            itemData.car_id = 4;

            masterManager.playerData.items.Add(itemData);

            success.SetActive(true);
            masterManager.playerData.equiped.Set(itemData);
            masterManager.playerData.Save();
            shopManager.EnableEquiped();
        }

        if (code.text == "glider")
        {
            ItemData itemData = new ItemData();
            itemData.kind = Item.Kind.preset;
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(10);
            itemData.car_id = 5;

            masterManager.playerData.items.Add(itemData);

            success.SetActive(true);
            masterManager.playerData.equiped.Set(itemData);
            masterManager.playerData.Save();
            shopManager.EnableEquiped();
        }

        if (code.text == "ember")
        {
            ItemData itemData = new ItemData();
            itemData.kind = Item.Kind.preset;
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(-1);
            itemData.value_alt.Add(10);
            itemData.car_id = 0;

            masterManager.playerData.items.Add(itemData);

            success.SetActive(true);
            masterManager.playerData.equiped.Set(itemData);
            masterManager.playerData.Save();
            shopManager.EnableEquiped();
        }

        if (code.text == "partpack")
        {
            // Adds seven presets for car 13, preset i using index i in all four slots, then wheels
            // 0 to 6 of the same car; none of them is equipped.
            for(int i = 0; i < 7; i++)
            {
                ItemData itemData = new ItemData();
                itemData.kind = Item.Kind.preset;
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.car_id = 13;

                masterManager.playerData.items.Add(itemData);
            }

            for (int i = 0; i < 7; i++)
            {
                ItemData itemData = new ItemData();
                itemData.kind = Item.Kind.wheel;
                itemData.value = i;
                itemData.car_id = 13;

                masterManager.playerData.items.Add(itemData);
            }

            success.SetActive(true);
            masterManager.playerData.Save();
        }

        if (code.text == "HardPoly")
        {
            // Four presets and four wheels for car 14, built the same way.
            for (int i = 0; i < 4; i++)
            {
                ItemData itemData = new ItemData();
                itemData.kind = Item.Kind.preset;
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.car_id = 14;

                masterManager.playerData.items.Add(itemData);
            }

            for (int i = 0; i < 4; i++)
            {
                ItemData itemData = new ItemData();
                itemData.kind = Item.Kind.wheel;
                itemData.value = i;
                itemData.car_id = 14;

                masterManager.playerData.items.Add(itemData);
            }

            success.SetActive(true);
            masterManager.playerData.Save();
        }

        if (code.text == "HardPoly_2")
        {
            for (int i = 0; i < 4; i++)
            {
                ItemData itemData = new ItemData();
                itemData.kind = Item.Kind.preset;
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.value_alt.Add(i);
                itemData.car_id = 17;

                masterManager.playerData.items.Add(itemData);
            }

            // Sixteen wheels against four presets for car 17.
            for (int i = 0; i < 16; i++)
            {
                ItemData itemData = new ItemData();
                itemData.kind = Item.Kind.wheel;
                itemData.value = i;
                itemData.car_id = 17;

                masterManager.playerData.items.Add(itemData);
            }

            success.SetActive(true);
            masterManager.playerData.Save();
        }

        if (code.text == "download")
        {
            StartCoroutine(playerData.DownloadPlayer());
            // Invoke finds update_layout by this name string three seconds later, after the
            // download has had time to run.
            Invoke("update_layout", 3);
        }
    }

    public void update_layout()
    {
        username.text = playerData.name;
        level.text = playerData.level.ToString();
        playerData.GetPlayerRank();
        rank.text = playerData.rank.ToString();
    }

    public void OpenShop()
    {
        Application.OpenURL("https://games.example/mayhemcars2");
    }

    /// <summary>
    /// id is cast straight to the enum, so the UI values must follow the order of
    /// RandomRaceTrackV2.RaceType.
    /// </summary>
    public void SetGameType(int id)
    {
        masterManager.raceType = (RandomRaceTrackV2.RaceType)id;
    }

    public void ChangeHostAddr(string addr)
    {
        gameData.gameSettings.host = addr;
    }

    public void LocalGame()
    {
        Jaltevel.GameMaster.local_game = true;
    }

    public void JoinGame()
    {
        Jaltevel.GameMaster.local_game = false;
    }

    public void HostlGame()
    {
        Jaltevel.GameMaster.local_game = true;
    }

    public void ChangeUserName(string name)
    {
        masterManager.playerData.name = name;
        // A rename is saved at once.
        masterManager.playerData.Save();
    }

    /// <summary>
    /// Connecting a UDP socket sends no data; it only makes the system choose the local interface
    /// and address that would reach the target, which is then read back.
    /// </summary>
    public static string GetLocalIPAddress()
    {
        string localIP = "0.0.0.0";
        using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, 0))
        {
            socket.Connect("8.8.8.8", 65530);
            IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
            localIP = endPoint.Address.ToString();
        }
        return localIP;
    }

    /// <summary>
    /// Selecting play gives keyboard and controller navigation a starting point.
    /// </summary>
    public void ActivateBase()
    {
        base_menu.SetActive(true);
        play.Select();
    }

    /// <summary>
    /// True while the cursor is hidden, so the selection is cleared once when the mouse comes back.
    /// </summary>
    bool hide = false;
    private void Update()
    {
        if (Cursor.visible)
        {
            if (hide)
            {
                EventSystem.current.SetSelectedGameObject(null);
                hide = false;
            }
            if (Input.GetMouseButton(0))
            {
                // On press, store the mouse x; while the button is held, yaw the car holder one
                // degree per pixel dragged, around 180. Dragging 30 pixels to the right gives 150
                // degrees.
                if (!rotator)
                {
                    base_x = Input.mousePosition.x;
                    rotator = true;
                }
                else
                {
                    car_holder.transform.eulerAngles = new Vector3(0, 180 + (base_x - Input.mousePosition.x), 0);
                    // The Rotator is disabled during a drag and re-enabled on release.
                    car_holder.GetComponent<Rotator>().enabled = false;
                }
            }
            else
            {
                if (rotator)
                {
                    car_holder.GetComponent<Rotator>().enabled = true;
                }
                rotator = false;
            }
        }
        else
        {
            hide = true;

            if (Input.GetButtonDown("Cancel"))
            {
                if (play.gameObject.activeInHierarchy)
                {
                    play.Select();
                }
                Debug.Log("Back to start");
            }

            // Controller mode needs a selection, so prefer play and otherwise take the first
            // active Button that FindObjectsOfType returns.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                if (play.gameObject.activeInHierarchy)
                {
                    play.Select();
                    return;
                }
                else
                {
                    foreach (Button button in GameObject.FindObjectsOfType<Button>())
                    {
                        if (button.gameObject.activeInHierarchy)
                        {
                            button.Select();
                            return;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Whether a drag is in progress, and the mouse x where it started.
    /// </summary>
    bool rotator;
    float base_x;
}
