using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Net.Sockets;
using System.IO;
using TMPro;

/// <summary>
/// Joins a channel's chat over IRC and forwards each chat line as (chatter, message) to
/// OnChatMessage.
/// </summary>
public class TwitchConnect : MonoBehaviour
{
    //Variables
    public GameObject loginPanel;
    public TMP_InputField botLoginField;
    public TMP_InputField channelField;
    public TMP_InputField oAuthField;
    public GameObject startKillerVote;
    public GameObject resetVoteData;
    public UnityEvent<string, string> OnChatMessage;
    public Text connectionInfo;

    //Status de conectado ou nao
    private bool isConnected;

    //Conexão com a api do Twitch
    private TcpClient Twitch;
    private StreamReader Reader;
    private StreamWriter Writer;
    public string URL = "irc.chat.twitch.tv";
    public int PORT = 6667;
    private float PingCounter;

    //Conexão ao chat do usuario na Twitch
    public void ConnectToTwitch()
    {

        // Nothing is attempted unless all three fields are filled.
        if (oAuthField.text != "" && botLoginField.text != "" && channelField.text != "")
        {
            // The previous connection, if any, is closed before a new one is opened.
            Twitch?.Close();
            Twitch = new TcpClient(URL, PORT);
            Reader = new StreamReader(Twitch.GetStream());
            Writer = new StreamWriter(Twitch.GetStream());

            // Saved before the login is sent so the fields are refilled on the next launch.
            PlayerPrefs.SetString("oAuthField", oAuthField.text);
            PlayerPrefs.SetString("botLoginField", botLoginField.text);
            PlayerPrefs.SetString("channelField", channelField.text);

            Writer.WriteLine("PASS " + oAuthField.text);
            // Login and channel names are lower-cased before sending.
            Writer.WriteLine("NICK " + botLoginField.text.ToLower());
            Writer.WriteLine("JOIN #" + channelField.text.ToLower());
            Writer.Flush();

            isConnected = true;
        }

    }

    //Inicialização do client Twitch, pega os dados guardados de login e ja loga nas variavies de texto nos inputfields
    private void Awake()
    {
        //Permite rodar a aplicação em segundo plano 
        Application.runInBackground = true;

        oAuthField.text = PlayerPrefs.GetString("oAuthField");
        botLoginField.text = PlayerPrefs.GetString("botLoginField");
        channelField.text = PlayerPrefs.GetString("channelField");
    }

    //Atualização da conexão: envia ping, reconecta se cair e lê as mensagens do chat
    void Update()
    {
        if (isConnected == true)
        {
            PingCounter += Time.deltaTime;
            // Sends a keep-alive ping once more than 60 seconds have passed.
            if (PingCounter > 60)
            {
                Writer.WriteLine("PING irc.chat.twitch.tv");
                Writer.Flush();
                PingCounter = 0;
            }

            // Reconnects with whatever is in the fields at the time.
            if (!Twitch.Connected)
            {
                ConnectToTwitch();
            }

            if (Twitch.Available > 0)
            {
                Debug.Log("DBDVK está conectado: " + Twitch.Connected);
                connectionInfo.text = "Connected!";

                // Reads only one line per frame, so a burst of messages is drained over several
                // frames.
                string message = Reader.ReadLine();
                // The server's keep-alive ping must be answered, or it drops the connection.
                if (message.StartsWith("PING"))
                {
                    Writer.WriteLine("PONG" + message.Substring(4));
                    Writer.Flush();
                }
                if (message.Contains("PRIVMSG"))
                {
                    // The sender is the text between the leading ':' and the first '!'; the
                    // message is everything after the second ':'.
                    int splitPoint = message.IndexOf("!");
                    string chatName = message.Substring(1, splitPoint - 1);
                    splitPoint = message.IndexOf(":", 1);
                    string msg = message.Substring(splitPoint + 1);
                    
                    OnChatMessage?.Invoke(chatName, msg);
                }

                // Hidden on the first line received from the server, taken as proof the connection
                // works.
                DisableLoginPanel();
                
            }
        }
    }

    //Quando consegue conectar, desabilita o login e habilita os botoes StartVoting e ResetVoting
    private void DisableLoginPanel()
    {
        loginPanel.SetActive(false);
        startKillerVote.SetActive(true);
        resetVoteData.SetActive(true);
    }
}
