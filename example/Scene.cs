/*
 * Builds the scene: it creates the game objects, adds the scripts to them and connects their
 * fields the way the inspector would, then maps typed lines to field edits and button presses and
 * draws the state as text. Callers send Awake and Start through Send, send Update once per frame,
 * and call Type and Screen in between. ChatKillerVote and MyDBConnection are given the same three
 * top-slot components, so a change either script makes shows in the same slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The one scene the scripts make up: its objects, wired as the inspector would, with typed lines
/// taken as clicks and typing and the screen printed as text.
/// </summary>
public class Scene
{
    public GameObject loginPanel = new GameObject("LoginPanel");
    public GameObject startKillerVote = new GameObject("StartKillerVote");
    public GameObject resetVoteData = new GameObject("ResetVoteData");
    public TMP_Text startLabel;
    public TwitchConnect twitch;
    public ChatKillerVote vote;
    public MyDBConnection db;

    /// <summary>
    /// Holds only the objects made through Scripted, because Send delivers messages to these
    /// objects alone.
    /// </summary>
    readonly List<GameObject> scripted = new List<GameObject>();
    readonly RawImage[] images = new RawImage[3];
    readonly TMP_Text[] counts = new TMP_Text[3];
    /// <summary>
    /// Keyed by the first word of a typed line, such as "bot" in "bot MyBot".
    /// </summary>
    readonly Dictionary<string, TMP_InputField> fields;
    /// <summary>
    /// Maps a button name to a test for whether the button is on screen and the action that
    /// pressing it runs.
    /// </summary>
    readonly Dictionary<string, (Func<bool> shown, Action press)> buttons;

    public Scene()
    {
        twitch = Scripted("TwitchClient").AddComponent<TwitchConnect>();
        var killerList = Scripted("KillerList");
        vote = killerList.AddComponent<ChatKillerVote>();
        db = Scripted("DBConnection").AddComponent<MyDBConnection>();
        var links = Scripted("Links").AddComponent<MyLinks>();

        fields = new[] { "bot", "channel", "oauth" }.ToDictionary(name => name, name => new GameObject(name).AddComponent<TMP_InputField>());
        twitch.loginPanel = loginPanel;
        twitch.botLoginField = fields["bot"];
        twitch.channelField = fields["channel"];
        twitch.oAuthField = fields["oauth"];
        twitch.startKillerVote = startKillerVote;
        twitch.resetVoteData = resetVoteData;
        twitch.connectionInfo = new GameObject("ConnectionInfo").AddComponent<Text>();
        twitch.OnChatMessage = new UnityEvent<string, string>();
        // Calling twitch.OnChatMessage with a chatter and a message now runs vote.OnChatMessage
        // with the same two values.
        twitch.OnChatMessage.AddListener(vote.OnChatMessage);

        // The StartKillerVote object carries both the Button and the TMP_Text label that Screen
        // prints, e.g. "[vote: START VOTING]".
        vote.startKillerVote = startKillerVote.AddComponent<Button>();
        startLabel = startKillerVote.AddComponent<TMP_Text>();
        startLabel.text = "START VOTING";
        vote.resetVote = resetVoteData.AddComponent<Button>();
        // Both objects start inactive, so the vote and reset buttons stay hidden until a script
        // activates them.
        startKillerVote.SetActive(false);
        resetVoteData.SetActive(false);
        // One blank placeholder for each character that MyDBConnection.InsertInitialConfig lists.
        vote.killers = Enumerable.Range(1, 31).Select(id => new Texture { name = "killer " + id }).ToArray();
        db.killerList = killerList;

        var backgrounds = new Image[3];
        // Each slot object carries a RawImage for the picture, an Image for the background and a
        // TMP_Text for the count. All three start disabled, so Screen prints no Top line until a
        // script enables the RawImage.
        for (int i = 0; i < 3; i++)
        {
            var place = new GameObject("Top" + (i + 1));
            images[i] = place.AddComponent<RawImage>();
            backgrounds[i] = place.AddComponent<Image>();
            counts[i] = place.AddComponent<TMP_Text>();
            images[i].enabled = backgrounds[i].enabled = counts[i].enabled = false;
        }
        vote.imageToChangeTop1 = db.imageToChangeTop1 = images[0];
        vote.votosBackground1 = db.votosBackground1 = backgrounds[0];
        vote.votesKiller1 = db.votesKiller1 = counts[0];
        vote.imageToChangeTop2 = db.imageToChangeTop2 = images[1];
        vote.votosBackground2 = db.votosBackground2 = backgrounds[1];
        vote.votesKiller2 = db.votesKiller2 = counts[1];
        vote.imageToChangeTop3 = db.imageToChangeTop3 = images[2];
        vote.votosBackground3 = db.votosBackground3 = backgrounds[2];
        vote.votesKiller3 = db.votesKiller3 = counts[2];

        // Type and Screen both use the shown test. Connect is shown only while the login panel is
        // active, vote and reset only while their objects are active, and the link buttons are
        // always shown.
        buttons = new Dictionary<string, (Func<bool>, Action)>
        {
            ["connect"] = (() => loginPanel.activeSelf, twitch.ConnectToTwitch),
            ["vote"] = (() => startKillerVote.activeSelf, vote.CanVote),
            ["reset"] = (() => resetVoteData.activeSelf, db.ResetData),
            ["killers"] = (() => true, db.InsertInitialConfig),
            ["twitch"] = (() => true, links.TwitchURL),
            ["discord"] = (() => true, links.DiscordURL),
            ["github"] = (() => true, links.GithubURL),
            ["cafe"] = (() => true, links.CafeURL),
        };
    }

    /// <summary>
    /// An object made with a plain new GameObject instead of this method gets no Awake, Start or
    /// Update.
    /// </summary>
    GameObject Scripted(string name)
    {
        var gameObject = new GameObject(name);
        scripted.Add(gameObject);
        return gameObject;
    }

    /// <summary>Calls Awake, Start or Update on every script, as the engine does.</summary>
    public void Send(string message)
    {
        // Messages go out in the order the objects were created: TwitchClient, KillerList,
        // DBConnection, Links.
        foreach (var gameObject in scripted)
        {
            gameObject.SendMessage(message);
        }
    }

    /// <summary>A button's name presses it; a field's name, a space and text types into it.</summary>
    public void Type(string line)
    {
        // The 2 keeps everything after the first space as one piece, so "oauth oauth:secret" sets
        // that field to "oauth:secret". A bare "bot" sets the field to "".
        var words = line.Trim().Split(' ', 2);
        // Field names are matched only while the login panel is shown. After login, "bot x" falls
        // through to the button lookup, which matches the whole trimmed line, so it fails there as
        // well.
        if (fields.TryGetValue(words[0], out var field) && loginPanel.activeSelf)
        {
            field.text = words.Length > 1 ? words[1] : "";
        }
        else if (buttons.TryGetValue(line.Trim(), out var button) && button.shown())
        {
            button.press();
        }
        else
        {
            Console.WriteLine("Not on the screen: " + line);
        }
    }

    /// <summary>
    /// The result starts with a "----" line. Program prints the screen only when it differs from
    /// the last one printed.
    /// </summary>
    public string Screen()
    {
        var screen = new StringBuilder("----\n");
        if (loginPanel.activeSelf)
        {
            screen.AppendLine("Login: " + string.Join(" | ", fields.Select(field => field.Key + " [" + field.Value.text + "]")));
        }
        screen.AppendLine("Connection info: " + twitch.connectionInfo.text);
        screen.AppendLine(string.Join(" ", buttons.Where(button => button.Value.shown())
            .Select(button => button.Key == "vote" ? "[vote: " + startLabel.text + "]" : "[" + button.Key + "]")));
        for (int i = 0; i < 3; i++)
        {
            if (images[i].enabled)
            {
                // The slot shows its texture's name, e.g. "killer 7", and the count label's text
                // as it stands.
                screen.AppendLine("Top " + (i + 1) + ": " + images[i].texture.name + ", votes: " + counts[i].text);
            }
        }
        return screen.ToString();
    }
}
