/*
 * Starts Mirror networking when the scene loads, choosing exactly one mode. It runs as host when
 * local play is set, as a client to the menu's host address when GameData exists, and otherwise as
 * a server or a client using the address and port from the loaded server settings.
 */
using UnityEngine;
using Mirror;

public class NetworkStarter : MonoBehaviour
{
    NetworkManager manager;
    TelepathyTransport telepathyTransport;
    UI_Manager uI_Manager;
    GameData gd;

    void Start()
    {
        // Settings are loaded first because the server dictionary used below comes from them.
        if (!Jaltevel.GameMaster.loaded)
        {
            Jaltevel.GameMaster.load_settings();
        }
        manager = GetComponent<NetworkManager>();
        telepathyTransport = GetComponent<TelepathyTransport>();
        uI_Manager = GameObject.FindObjectOfType<UI_Manager>();
        if (Jaltevel.GameMaster.local_game)
        {
            Debug.Log("Starting both client and server");
            manager.StartHost();
            return;
        }
        // GameData carries the address typed in the menu.
        gd = GameObject.FindObjectOfType<GameData>();
        if (gd != null)
        {
            manager.networkAddress = gd.gameSettings.host;
            manager.StartClient();
            Debug.Log("Starting client");
            return;
        }
        manager.networkAddress = (string)Jaltevel.GameMaster.server["host"];
        // The port is stored as a boxed int, so it is unboxed to int before being narrowed to
        // ushort.
        telepathyTransport.port = (ushort)(int)Jaltevel.GameMaster.server["port"];
        if (Jaltevel.GameMaster.local_game)
        {
            uI_Manager.server_name.text = "Local game";
        }
        else
        {
            uI_Manager.server_name.text = (string)Jaltevel.GameMaster.server["display_name"];
        }
        // start_server runs a dedicated server with no local client.
        if (Jaltevel.GameMaster.start_server)
        {
            manager.StartServer();
            Debug.Log("Starting server");
            return;
        }
        manager.StartClient();
        Debug.Log("Starting client");
    }

    void Update()
    {

    }
}
