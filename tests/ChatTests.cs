/*
 * Tests TwitchConnect against a loopback TcpListener. The scene logs in by typed lines, and the
 * test reads or writes raw IRC lines on the socket it accepts, then runs Update frames so the
 * scripts react. Each test sets the URL and PORT and sends Awake and Start, in that order, before
 * it starts.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>TwitchConnect against a listener of the test's own, standing for the chat server.</summary>
public class ChatTests : InWorkingFolder
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which the constructor then reads back.
    /// </summary>
    readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);

    public ChatTests()
    {
        server.Start();
        scene.twitch.URL = "127.0.0.1";
        scene.twitch.PORT = ((IPEndPoint)server.LocalEndpoint).Port;
        Time.deltaTime = 0;
        scene.Send("Awake");
        scene.Send("Start");
    }

    TcpClient LogIn()
    {
        scene.Type("bot MyBot");
        scene.Type("channel MyChannel");
        scene.Type("oauth oauth:secret");
        scene.Type("connect");
        // Blocks until the connect button opens the socket. A login that opens none would hang
        // here, so the empty-field test checks Pending instead.
        return server.AcceptTcpClient();
    }

    /// <summary>Runs frames until the condition holds, for five seconds at most.</summary>
    void UpdateUntil(Func<bool> done)
    {
        // 500 frames with 10 ms sleeps come to about five seconds. On timeout it returns without
        // failing, and the assertions that follow report the failure.
        for (int frame = 0; frame < 500 && !done(); frame++)
        {
            Thread.Sleep(10);
            scene.Send("Update");
        }
    }

    [Fact]
    public void ConnectSendsTheLoginAndSavesTheFieldsForTheNextLaunch()
    {
        using var chat = LogIn();
        var reader = new StreamReader(chat.GetStream());
        Assert.Equal("PASS oauth:secret", reader.ReadLine());
        // The typed "MyBot" and "MyChannel" are expected in lower case, with '#' added to the
        // channel; the oauth text is expected exactly as typed.
        Assert.Equal("NICK mybot", reader.ReadLine());
        Assert.Equal("JOIN #mychannel", reader.ReadLine());

        // The new scene shares the working folder, so its Awake reads what connect saved.
        var next = new Scene();
        next.Send("Awake");
        Assert.Contains("Login: bot [MyBot] | channel [MyChannel] | oauth [oauth:secret]", next.Screen());
    }

    [Fact]
    public void ConnectWithAFieldEmptyOpensNoConnection()
    {
        scene.Type("bot MyBot");
        scene.Type("channel MyChannel");
        scene.Type("connect");
        scene.Send("Update");
        Thread.Sleep(200);
        Assert.False(server.Pending());
        Assert.True(scene.loginPanel.activeSelf);
    }

    [Fact]
    public void AChatLineReachesTheVoteAndShowsTheVotingButtons()
    {
        // The list is inserted and voting started before the line arrives, so "7" counts as a vote
        // for id 7.
        scene.db.InsertInitialConfig();
        scene.vote.CanVote();
        using var chat = LogIn();
        new StreamWriter(chat.GetStream()) { AutoFlush = true }.WriteLine(":alice!alice@alice.tmi.twitch.tv PRIVMSG #mychannel :7");
        UpdateUntil(() => !scene.loginPanel.activeSelf);

        string screen = scene.Screen();
        Assert.Contains("Connection info: Connected!", screen);
        Assert.DoesNotContain("Login", screen);
        Assert.Contains("Top 1: killer 7, votes: 1", screen);
        Assert.Equal("alice", Scalar("SELECT name FROM user_voted"));
        Assert.True(scene.startKillerVote.activeSelf);
        Assert.True(scene.resetVoteData.activeSelf);
    }

    [Fact]
    public void APingGoesOutOnceMoreThanSixtySecondsHavePassedAndTheServersPingIsAnswered()
    {
        using var chat = LogIn();
        chat.ReceiveTimeout = 5000;
        var reader = new StreamReader(chat.GetStream());
        // Skips the PASS, NICK and JOIN lines.
        for (int line = 0; line < 3; line++) reader.ReadLine();

        Time.deltaTime = 60;
        scene.Send("Update");
        Thread.Sleep(200);
        // After 60 seconds exactly, no PING is expected; one more second, 61 in all, must send it.
        Assert.Equal(0, chat.Available);

        Time.deltaTime = 1;
        scene.Send("Update");
        Assert.Equal("PING irc.chat.twitch.tv", reader.ReadLine());

        Time.deltaTime = 0;
        // The reply is expected to echo the server's argument unchanged.
        new StreamWriter(chat.GetStream()) { AutoFlush = true }.WriteLine("PING :tmi.twitch.tv");
        UpdateUntil(() => chat.Available > 0);
        Assert.Equal("PONG :tmi.twitch.tv", reader.ReadLine());
    }

    public override void Dispose()
    {
        // The listener is stopped before the base class deletes the folder.
        server.Stop();
        base.Dispose();
    }
}
