/*
 * Counts one numeric vote per chat user into a local SQLite database and shows the three entries
 * with the most votes. CanVote switches voting on and off, opening the shared connection when
 * voting starts and closing it when it stops. OnChatMessage reads the message as an entry id and
 * checks user_voted for the sender, then calls UserCanVote only for a sender not yet recorded.
 * UserCanVote adds the vote, records the sender, then reads ranks one to three and refreshes the
 * three image and label slots. The connection, command and reader fields are shared by every call,
 * so CanVote must open the connection before any message is handled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Data;
using Mono.Data.SqliteClient;

public class ChatKillerVote : MonoBehaviour
{
    //Variables
    public Button startKillerVote;
    public Button resetVote;
    /// <summary>
    /// True while voting is open; MyDBConnection.ResetData reads it and only clears data while it
    /// is false.
    /// </summary>
    public bool canVote;

    //images
    public RawImage imageToChangeTop1;
    public Image votosBackground1;
    public TMP_Text votesKiller1;
    public RawImage imageToChangeTop2;
    public Image votosBackground2;
    public TMP_Text votesKiller2;
    public RawImage imageToChangeTop3;
    public Image votosBackground3;
    public TMP_Text votesKiller3;

    /// <summary>
    /// Indexed by killers_votes id minus one, so the row with id 1 uses element 0.
    /// </summary>
    public Texture[] killers = new Texture[4];

    /// <summary>
    /// Points at the same database file that MyDBConnection creates its tables in.
    /// </summary>
    private string dbFile = "URI=File:DBDbase.db";
    /// <summary>
    /// One command object is reused for every query, so each reader is closed before the command
    /// runs again.
    /// </summary>
    IDbConnection connection;
    IDbCommand command;
    IDataReader reader;


    private void Connection()
    {
        connection = new SqliteConnection(dbFile);
        command = connection.CreateCommand();
        connection.Open();
    }

    //define o parametro @name do comando com o nome do chatter
    private void SetNameParameter(string name)
    {
        // The command is shared, so old parameters are cleared first and only one @name parameter
        // is ever attached.
        command.Parameters.Clear();
        IDbDataParameter nameParameter = command.CreateParameter();
        nameParameter.ParameterName = "@name";
        nameParameter.Value = name;
        command.Parameters.Add(nameParameter);
    }

    //chama quando aperta o botao StartVoting - alterna o booleano canVote
    public void CanVote()
    {
        // Stopping closes the connection and shows the reset button, because ResetData only works
        // while voting is stopped.
        if (canVote == true)
        {
            canVote = false;
            connection.Close();
            resetVote.gameObject.SetActive(true);
            startKillerVote.GetComponentInChildren<TMP_Text>().text = "START VOTING";
        } else
        {
            // A new connection is created every time voting starts.
            Connection();
            canVote = true;
            resetVote.gameObject.SetActive(false);
            startKillerVote.GetComponentInChildren<TMP_Text>().text = "STOP VOTING";
        }
    }

    //chama quando chega mensagem dentro do chat do twitch - se o chatter ainda nao votou, registra o voto
    public void OnChatMessage(string pChatter, string pMessage)
    {
        if (canVote == true)
        {
            int pMessageToInt;
            // Messages that do not parse as an integer, such as "hello", are ignored; "3" becomes
            // entry id 3.
            if (!int.TryParse(pMessage, out pMessageToInt))
            {
                return;
            }

            string sqlQuery = "SELECT id, name FROM user_voted WHERE name = @name;";
            command.CommandText = sqlQuery;
            SetNameParameter(pChatter);
            reader = command.ExecuteReader();
            // Stays empty when no row matches, which means the chatter has not voted yet.
            string getChatterName="";
            while (reader.Read())
            {
               
                getChatterName = reader.GetString(1);
            }
            reader.Close();
            // A matching name means this chatter already voted, so the message is only logged.
            if(getChatterName != "")
            {
                UnityEngine.Debug.Log("Chatter: " + getChatterName + " enviou uma mensagem!");
            } else
            {
                UnityEngine.Debug.Log("Não existe registro com esse nome!");
                UserCanVote(pChatter, pMessageToInt);
            }
        }
    }

    //registra o voto, adiciona o nome na tabela do user_voted e atualiza o top 3
    private void UserCanVote(string pChatter, int id)
    {
        // If no row has this id, the loop never runs and value stays 0; the UPDATE then changes
        // nothing, but the chatter is still recorded below.
        string sqlQuery = "SELECT id, killer, votes FROM killers_votes WHERE id = " + id + ";";
        command.CommandText = sqlQuery;
        reader = command.ExecuteReader();
        int value = 0;

        while (reader.Read())
        {

            value = reader.GetInt32(2);

        }
        reader.Close();
        // For example, 4 stored votes become 5.
        value = value + 1;


        sqlQuery = "UPDATE killers_votes SET votes = " + value + " WHERE id = " + id + ";";
        command.CommandText = sqlQuery;
        command.ExecuteNonQuery();

        // Recording the name makes later messages from this chatter stop at the lookup in
        // OnChatMessage; name is UNIQUE in the table.
        sqlQuery = "INSERT INTO user_voted (name) VALUES (@name);";
        command.CommandText = sqlQuery;
        SetNameParameter(pChatter);
        command.ExecuteNonQuery();
        command.Parameters.Clear();


        // Each rank is read with its own query at offset 0, 1 or 2; when there are fewer rows, the
        // loop does not run and that rank's votes stay 0.
        string sqlQueryTop1 = "SELECT id, killer, votes FROM killers_votes ORDER BY votes DESC LIMIT 1;";
        command.CommandText = sqlQueryTop1;
        reader = command.ExecuteReader();
        int id1 = 0;
        int votes1 = 0;
        while (reader.Read())
        {
            id1 = reader.GetInt32(0);
            votes1 = reader.GetInt32(2);
        }
        reader.Close();

        string sqlQueryTop2 = "SELECT id, killer, votes FROM killers_votes ORDER BY votes DESC LIMIT 1 OFFSET 1;";
        command.CommandText = sqlQueryTop2;
        reader = command.ExecuteReader();
        int id2 = 0;
        int votes2 = 0;
        while (reader.Read())
        {
            id2 = reader.GetInt32(0);
            votes2 = reader.GetInt32(2);
        }
        reader.Close();

        string sqlQueryTop3 = "SELECT id, killer, votes FROM killers_votes ORDER BY votes DESC LIMIT 1 OFFSET 2;";
        command.CommandText = sqlQueryTop3;
        reader = command.ExecuteReader();
        int id3 = 0;
        int votes3 = 0;
        while (reader.Read())
        {
            id3 = reader.GetInt32(0);
            votes3 = reader.GetInt32(2);
        }
        reader.Close();

        // A slot is shown only when its entry has at least one vote; for example, id1 = 3 with 2
        // votes shows killers[2] and the text "2".
        if (votes1 > 0)
        {
            int idmenos = id1 - 1;

            imageToChangeTop1.enabled = true;
            imageToChangeTop1.texture = killers[idmenos];
            votosBackground1.enabled = true;
            votesKiller1.enabled = true;
            votesKiller1.text = votes1.ToString();
        } else
        {
            // With zero votes the slot is hidden rather than left showing an older entry.
            imageToChangeTop1.enabled = false;
            votosBackground1.enabled = false;
            votesKiller1.enabled = false;
        }

        if (votes2 > 0)
        {
            int idmenos = id2 - 1;

            imageToChangeTop2.enabled = true;
            imageToChangeTop2.texture = killers[idmenos];
            votosBackground2.enabled = true;
            votesKiller2.enabled = true;
            votesKiller2.text = votes2.ToString();
        }
        else
        {
            imageToChangeTop2.enabled = false;
            votosBackground2.enabled = false;
            votesKiller2.enabled = false;
        }
        if (votes3 > 0)
        {
            int idmenos = id3 - 1;

            imageToChangeTop3.enabled = true;
            imageToChangeTop3.texture = killers[idmenos];
            votosBackground3.enabled = true;
            votesKiller3.enabled = true;
            votesKiller3.text = votes3.ToString();
        }
        else
        {
            imageToChangeTop3.enabled = false;
            votosBackground3.enabled = false;
            votesKiller3.enabled = false;
        }
    }
}
