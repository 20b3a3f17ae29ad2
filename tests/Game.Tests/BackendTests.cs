/*
 * Drives the booted game against GameApi, a backend started in this process and reached through
 * the http_proxy variable, while the constructor sends the game's console output into a string so
 * tests can look for logged errors. The chat test checks that the lobby join is recorded and that
 * a rejected group message is only logged. The menu test follows what the game posts per player
 * uuid, then downloads the profile twice: once with the backend running and once after it is
 * stopped.
 */
using System;
using System.IO;
using System.Reflection;
using Artalk.Xmpp;
using Artalk.Xmpp.Client;
using Artalk.Xmpp.Im;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// IDisposable is listed again so that xUnit's Dispose call maps to the new Dispose below, which
/// undoes the constructor's changes before the base cleanup runs.
/// </summary>
public class BackendTests : GameTest, IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public BackendTests()
    {
        Console.SetOut(log);
        // The value returned by GameApi.Start(0) is used as the port, so the game's HTTP requests
        // go through the backend started here.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + GameApi.Start(0));
    }

    public new void Dispose()
    {
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("http_proxy", null);
        GameApi.Stop();
        base.Dispose();
    }

    [Fact]
    public void ChatJoinsTheLobbyGetsItsMessageBackAndLogsErrors()
    {
        GameHost.Boot();
        Chat chat = Find<Chat>();
        Assert.Equal(new[] { "lobby@conference.chat.example/player|||test" }, chat.message);

        // The chat's client is private, so it is read by reflection to send a group message to a
        // room other than the lobby.
        ArtalkXmppClient client = (ArtalkXmppClient)typeof(Chat).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chat);
        client.Im.SendMessage(new Artalk.Xmpp.Im.Message(new Jid("other@conference.chat.example"), "hi") { Type = MessageType.Groupchat });
        Assert.Contains("[Error] not-acceptable", log.ToString());
        Assert.Single(chat.message);
    }

    [Fact]
    public void MenuPostsReachTheBackendAndDownloadRestoresItsProfile()
    {
        GameHost.Boot();
        PlayerData player = Find<MasterManager>().playerData;
        Assert.Contains("\"processorCount\"", GameApi.posts[player.uuid]["player_system"]);
        Assert.Equal(player.uuid, JsonUtility.FromJson<PlayerData>(GameApi.posts[player.uuid]["player_online"]).uuid);

        ChallengeItem challenge = Find<ChallengeItem>();
        challenge.challengeData.progress = 100;
        challenge.Claim();
        Assert.Equal(challenge.challengeData.text, JsonUtility.FromJson<ChallengeData>(GameApi.posts[player.uuid]["player_challenge"]).text);

        GameHost.Execute("MenuManager.ChangeUserName Ada");
        GameHost.Execute("MenuManager.SubmitCode download");
        GameHost.Execute("wait 3");
        Assert.Equal("Player", player.name);
        Assert.Equal("Player", GameObject.Find("username").GetComponent<Text>().text);
        Assert.Contains("\"name\":\"Player\"", File.ReadAllText(Path.Combine(dataDir, "PlayerData")));

        GameHost.Execute("SceneTransitioner.Transition");
        GameHost.Execute("wait 35");
        Assert.Equal("{}", GameApi.posts[player.uuid]["player_start_match"]);
        Find<ArcadeCarHumanControl>().points = 100;
        GameHost.Execute("wait 1");
        Assert.Equal("{}", GameApi.posts[player.uuid]["player_end_match"]);

        // With the backend stopped, the same download fails, an error is logged and the local
        // rename to Ada stays.
        GameApi.Stop();
        GameHost.Boot();
        player = Find<MasterManager>().playerData;
        GameHost.Execute("MenuManager.ChangeUserName Ada");
        GameHost.Execute("MenuManager.SubmitCode download");
        GameHost.Execute("wait 3");
        Assert.Contains("[Error] error:", log.ToString());
        Assert.Equal("Ada", player.name);
        Assert.Equal("Ada", GameObject.Find("username").GetComponent<Text>().text);
    }
}
