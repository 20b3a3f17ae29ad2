/*
 * Connect copies this entry's host and port into GameMaster's shared server settings and switches
 * GameMaster out of local-game mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Jaltevel;
using FullSerializer;
using SimpleJSON;

public class ServerListItem : MonoBehaviour
{
    public Text sever_name;
    public Text server_state;
    public Text connected_players;
    public Text max_players;

    public string host;
    public string port;

    public void Connect() {
    	GameMaster.server ["host"] = host;
    	GameMaster.server ["port"] = port;

    	GameMaster.local_game = false;
    }
}
