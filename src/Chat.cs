/*
 * Connects an XMPP client with fixed credentials, joins a group chat room, posts one message there
 * and copies the roster's addresses into roster. Incoming messages are appended to message as
 * text.
 */
using System.Collections.Generic;
using Artalk.Xmpp;
using Artalk.Xmpp.Client;
using Artalk.Xmpp.Core;
using Artalk.Xmpp.Im;
using UnityEngine;

public class Chat : MonoBehaviour
{
    private ArtalkXmppClient client;

    string hostname = "chat.example";
    string username = "player";
    string password = "PASSWORD_PLACEHOLDER";

    public List<string> message;
    public List<string> roster; //Seznam kontaktu

    // Start is called before the first frame update
    void Start()
    {
        message = new List<string>();
        roster = new List<string>();
        client = new ArtalkXmppClient(hostname, username, password, 5222, true);

        // Handlers are attached before Connect, so events raised while connecting reach them.
        client.Im.Message += OnNewMessage;
        client.RosterUpdated += OnRosterUpdate;
        client.Error += OnError;
        //Connect
        client.Connect();

        // In XMPP multi-user chat, presence sent to a room address with a nickname after the slash
        // joins that room.
        Artalk.Xmpp.Core.Presence p = new Artalk.Xmpp.Core.Presence(new Jid("lobby@conference.chat.example/player"), client.Jid, null, null, System.Array.Empty<System.Xml.XmlElement>());
        Jid roomJid = new Jid("lobby@conference.chat.example");
        client.Im.core.SendPresence(p);

        Artalk.Xmpp.Im.Message xml = new Artalk.Xmpp.Im.Message(roomJid, "test");
        xml.Type = MessageType.Groupchat;
        client.Im.SendMessage(xml);
        foreach (RosterItem item in client.GetRoster())
        {
            roster.Add(item.Jid.ToString());
        }
    }

    private void OnNewMessage(object sender, MessageEventArgs e)
    {
        // Each entry joins sender, thread, subject and body with '|', for example "a|t|s|hi"; a
        // '|' inside the body is kept as is.
        message.Add(e.Jid + "|" + e.Message.Thread + "|" + e.Message.Subject + "|" + e.Message.Body);
    }

    private void OnRosterUpdate(object sender, RosterUpdatedEventArgs e)
    {
    }

    private void OnError(object sender, Artalk.Xmpp.Im.ErrorEventArgs e)
    {
        Debug.LogError(e.Reason);
    }
}
