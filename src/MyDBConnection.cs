/*
 * Creates the SQLite vote tables at startup, fills in the list of vote entries on request, and
 * clears votes and voters while voting is stopped. Start opens a connection and command to the
 * same file that ChatKillerVote uses and keeps them open for InsertInitialConfig and ResetData.
 * ResetData checks canVote on the ChatKillerVote component of killerList before it changes
 * anything.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Data;
using Mono.Data.SqliteClient;

public class MyDBConnection : MonoBehaviour
{
    //Variables
    public GameObject killerList;
    /// <summary>
    /// These are the same three display slots that ChatKillerVote fills, so a reset can hide them.
    /// </summary>
    public RawImage imageToChangeTop1;
    public Image votosBackground1;
    public TMP_Text votesKiller1;
    public RawImage imageToChangeTop2;
    public Image votosBackground2;
    public TMP_Text votesKiller2;
    public RawImage imageToChangeTop3;
    public Image votosBackground3;
    public TMP_Text votesKiller3;

    //Connection 'Variables'
    private string dbFile = "URI=File:DBDbase.db";
    IDbConnection connection;
    IDbCommand command;
    IDataReader reader;

    //Inicia banco de dados
    void Start()
    {
        Connection();
    }

    //Função quando inicia o banco de dados, cria as tabelas caso nao exista ainda
    private void Connection()
    {
        connection = new SqliteConnection(dbFile);
        command = connection.CreateCommand();
        connection.Open();

        // killer is UNIQUE so the seed inserts can be repeated, and votes starts at 0; in an empty
        // table, ids count up from 1 in insert order.
        string sqlQuery = "CREATE TABLE IF NOT EXISTS killers_votes " +
            "(id INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "killer TEXT UNIQUE, " +
            "votes INTEGER DEFAULT 0);";
        command.CommandText = sqlQuery;
        command.ExecuteNonQuery();

        // name is UNIQUE, which allows only one row per chatter.
        string sqlQuery2 = "CREATE TABLE IF NOT EXISTS user_voted " +
            "(id INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "name TEXT UNIQUE);";
        command.CommandText = sqlQuery2;
        command.ExecuteNonQuery();
    }

    //Função para inserir os killers no banco
    public void InsertInitialConfig()
    {
        // INSERT OR IGNORE skips names that already exist, so running this again keeps existing
        // ids and counts. On an empty table the order of this list sets each id, so the first name
        // gets id 1.
        string sqlQuery = "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Trapper');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Wraith');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Hillbilly');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Nurse');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Shape');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Hag');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Doctor');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Huntress');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Cannibal');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Nightmare');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Pig');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Clown');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Spirit');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Legion');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Plague');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Ghost Face');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Demogorgon');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Oni');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Deathslinger');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Executioner');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Blight');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Twins');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Trickster');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Nemesis');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Cenobite');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Artist');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Onryō');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Dredge');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Mastermind');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Knight');"
            + "INSERT OR IGNORE INTO killers_votes (killer) VALUES ('Skull Merchant');"
            + "";
        command.CommandText = sqlQuery;
        command.ExecuteNonQuery();
    }

    //Função para zerar os votos e a tabela de usuários no banco, somente quando a votação está parada
    public void ResetData()
    {
        Debug.Log(killerList.GetComponent<ChatKillerVote>().canVote);
        // While voting is open this does nothing; the stop handler in ChatKillerVote is what makes
        // a reset possible.
        if (!killerList.GetComponent<ChatKillerVote>().canVote)
        {
            // Rows and ids are kept and only the counts go back to 0, so entry numbers stay the
            // same for chatters.
            string sqlQuery = "UPDATE killers_votes SET votes = 0;";
            command.CommandText = sqlQuery;
            command.ExecuteNonQuery();

            // Emptying the voter table lets every chatter vote once again.
            string sqlQuery2 = "DELETE FROM user_voted;"; //deleta todo mundo na tabela
            command.CommandText = sqlQuery2;
            command.ExecuteNonQuery();

            // Hides all three slots, the same way ChatKillerVote shows ranks that have zero votes.
            imageToChangeTop1.enabled = false;
            votosBackground1.enabled = false;
            votesKiller1.enabled = false;

            imageToChangeTop2.enabled = false;
            votosBackground2.enabled = false;
            votesKiller2.enabled = false;

            imageToChangeTop3.enabled = false;
            votosBackground3.enabled = false;
            votesKiller3.enabled = false;
        }
    }
}
