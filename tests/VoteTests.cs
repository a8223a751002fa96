/*
 * Drives ChatKillerVote and MyDBConnection directly. Chat lines go in through OnChatMessage, the
 * same event TwitchConnect raises, and each test checks the database through Scalar and the drawn
 * screen. Each test gets a fresh working folder, so it starts with a new database and new prefs.
 */
using System;
using System.IO;
using Xunit;

public class VoteTests : InWorkingFolder
{
    public VoteTests()
    {
        scene.Send("Awake");
        scene.Send("Start");
    }

    void Chat(string chatter, string message) => scene.twitch.OnChatMessage.Invoke(chatter, message);

    [Fact]
    public void StartCreatesTheTablesAndTheListIsAddedOnce()
    {
        scene.db.InsertInitialConfig();
        // A second call must add no rows: the count stays at 31.
        scene.db.InsertInitialConfig();

        Assert.Equal(31L, Scalar("SELECT COUNT(*) FROM killers_votes"));
        Assert.Equal("Trapper", Scalar("SELECT killer FROM killers_votes WHERE id = 1"));
        // The non-ASCII name must come back intact.
        Assert.Equal("Onryō", Scalar("SELECT killer FROM killers_votes WHERE id = 27"));
        Assert.Equal("Skull Merchant", Scalar("SELECT killer FROM killers_votes WHERE id = 31"));
        Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM user_voted"));
    }

    [Fact]
    public void TheVoteButtonStartsAndStopsVoting()
    {
        // Made active first so the test can see CanVote hide it.
        scene.resetVoteData.SetActive(true);

        scene.vote.CanVote();
        Assert.True(scene.vote.canVote);
        Assert.Equal("STOP VOTING", scene.startLabel.text);
        Assert.False(scene.resetVoteData.activeSelf);

        scene.vote.CanVote();
        Assert.False(scene.vote.canVote);
        Assert.Equal("START VOTING", scene.startLabel.text);
        Assert.True(scene.resetVoteData.activeSelf);
    }

    [Fact]
    public void EachChatterCountsOnceAndTheTopThreeAreShown()
    {
        scene.db.InsertInitialConfig();
        // Sent before voting starts, so it must not count.
        Chat("zoe", "4");
        scene.vote.CanVote();
        Chat("alice", "3");
        Chat("bob", "3");
        Chat("carol", "1");
        Chat("dave", "hello");
        Chat("alice", "5");
        // Tally: character 3 gets alice and bob for 2 votes and character 1 gets carol for 1.
        // Alice's "5" and erin's "2" are ignored because both already voted, so only two slots
        // fill.
        Chat("erin", "99");
        Chat("erin", "2");

        string screen = scene.Screen();
        Assert.Contains("Top 1: killer 3, votes: 2", screen);
        Assert.Contains("Top 2: killer 1, votes: 1", screen);
        Assert.DoesNotContain("Top 3", screen);
        // zoe came before voting and dave's line was no number; erin's vote for no character still counts as hers.
        Assert.Equal(4L, Scalar("SELECT COUNT(*) FROM user_voted"));
    }

    [Fact]
    public void ResetIsRefusedWhileVotingAndClearsAfterStopping()
    {
        scene.db.InsertInitialConfig();
        scene.vote.CanVote();
        Chat("alice", "3");
        // Refused while voting is on, so alice's vote still shows.
        scene.db.ResetData();
        Assert.Contains("Top 1: killer 3, votes: 1", scene.Screen());

        scene.vote.CanVote();
        scene.db.ResetData();
        Assert.DoesNotContain("Top 1", scene.Screen());
        // SUM over no rows gives NULL, so 0 here means the rows remain with their votes set to
        // zero.
        Assert.Equal(0L, Scalar("SELECT SUM(votes) FROM killers_votes"));
        Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM user_voted"));
    }

    [Fact]
    public void TheLinksOpenTheirPages()
    {
        // OpenURL writes to the console, so output is captured; the finally block restores the
        // console even if Type throws.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (var link in new[] { "twitch", "discord", "github", "cafe" }) scene.Type(link);
        }
        finally
        {
            Console.SetOut(console);
        }
        // Only the start of each link is checked.
        Assert.Contains("OpenURL: https://www.twitch.tv/", output.ToString());
        Assert.Contains("OpenURL: https://discord.gg/", output.ToString());
        Assert.Contains("OpenURL: https://github.com/", output.ToString());
        Assert.Contains("OpenURL: https://www.paypal.com/", output.ToString());
    }
}
