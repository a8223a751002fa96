// Stand-in for the chat's IRC server, on 127.0.0.1 at the port given (6667 when none). PASS is taken
// without a check; NICK is welcomed; JOIN puts the client in a channel; PRIVMSG goes to every other
// client in that channel; PING is answered with PONG. A chatter is any other client, such as nc.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 6667;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("Chat server on 127.0.0.1:" + port);
var clients = new List<Client>();
while (true)
{
    var tcp = listener.AcceptTcpClient();
    new Thread(() => Serve(tcp)).Start();
}

void Serve(TcpClient tcp)
{
    var client = new Client { Writer = new StreamWriter(tcp.GetStream()) { NewLine = "\r\n", AutoFlush = true } };
    lock (clients) clients.Add(client);
    try
    {
        var reader = new StreamReader(tcp.GetStream());
        for (string line; (line = reader.ReadLine()) != null;)
        {
            var words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            lock (clients)
            {
                switch (words[0].ToUpperInvariant())
                {
                    case "NICK":
                        client.Nick = rest;
                        client.Writer.WriteLine(":tmi.twitch.tv 001 " + rest + " :Welcome");
                        break;
                    case "JOIN":
                        client.Channel = rest;
                        break;
                    case "PING":
                        client.Writer.WriteLine("PONG " + rest);
                        break;
                    case "PRIVMSG":
                        string channel = rest.Split(' ')[0];
                        foreach (var other in clients)
                        {
                            if (other != client && other.Channel == channel)
                            {
                                other.Writer.WriteLine(":" + client.Nick + "!" + client.Nick + "@" + client.Nick + ".tmi.twitch.tv PRIVMSG " + rest);
                            }
                        }
                        break;
                }
            }
        }
    }
    catch (IOException) { }
    lock (clients) clients.Remove(client);
    tcp.Close();
}

class Client
{
    public StreamWriter Writer;
    public string Nick;
    public string Channel;
}
