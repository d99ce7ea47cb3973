using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FreeGo
{

/// <summary>
/// The TCP link between the two players of one game. Each message is one
/// text line, in the same "cmd X Y" form as the game's log: "+b X Y" or
/// "+w X Y" for a placed stone, "-b X Y" or "-w X Y" for a removed one, "p"
/// for a pass, "t TEXT" for text and "d" for a disconnection.
/// </summary>
public class Comms
{
    /// <summary>The port the waiting player listens on.</summary>
    public const int port = 7464;

    private const int acceptTimeout = 60000;    // milliseconds

    private TcpClient           client;
    private StreamWriter        writer;
    private Queue               messages = new Queue();

    //--------------------------------------------------//

    public bool Connected
    {
        get
        {
            return client != null;
        }
    }

    public bool Accept()
    {
        TcpListener listener = new TcpListener(IPAddress.Any, port);
        try
        {
            listener.Start();
            IAsyncResult result = listener.BeginAcceptTcpClient(null, null);
            if(!result.AsyncWaitHandle.WaitOne(acceptTimeout))
                return false;

            Start(listener.EndAcceptTcpClient(result));
            return true;
        }
        catch(SocketException)
        {
            return false;
        }
        finally
        {
            listener.Stop();
        }
    }

    public bool Connect(string hostName)
    {
        if(string.IsNullOrEmpty(hostName))
            return false;

        try
        {
            Start(new TcpClient(hostName, port));
            return true;
        }
        catch(SocketException)
        {
            return false;
        }
    }

    private void Start(TcpClient newClient)
    {
        client = newClient;
        writer = new StreamWriter(newClient.GetStream());
        writer.AutoFlush = true;

        StreamReader reader = new StreamReader(newClient.GetStream());
        Thread thread = new Thread(() => Read(newClient, reader));
        thread.IsBackground = true;
        thread.Start();
    }

    public void Disconnect()
    {
        Disconnect(true);
    }

    public void Disconnect(bool notify)
    {
        if(notify)
            Send("d", null);

        TcpClient old = client;
        client = null;
        if(old != null)
            old.Close();

        // What the closed connection still had queued is dropped with it.
        lock(messages)
            messages.Clear();
    }

    //--------------------------------------------------//

    public bool SendPlacedMessage(RealStone stone)
    {
        return Send(stone.Type == RealStone.RealStoneType.Black ? "+b" : "+w", stone);
    }

    public bool SendRemovedMessage(RealStone stone)
    {
        return Send(stone.Type == RealStone.RealStoneType.Black ? "-b" : "-w", stone);
    }

    public bool SendPassMessage()
    {
        return Send("p", null);
    }

    public bool SendTextMessage(string text)
    {
        return Send("t " + text, null);
    }

    /// <summary>
    /// Writes "cmd X Y" (or cmd alone, with no point) as one line of the
    /// game's log on standard output.
    /// </summary>
    public void AddCmdAndPointToLog(string cmd, FreePoint point)
    {
        Console.WriteLine(Line(cmd, point));
    }

    private static string Line(string cmd, FreePoint point)
    {
        if(point == null)
            return cmd;
        return cmd + " " + (long)point.X + " " + (long)point.Y;
    }

    private bool Send(string cmd, FreePoint point)
    {
        AddCmdAndPointToLog(cmd, point);
        if(!Connected)
            return false;

        try
        {
            writer.WriteLine(Line(cmd, point));
            return true;
        }
        catch(IOException)
        {
            return false;
        }
        catch(ObjectDisposedException)
        {
            return false;
        }
    }

    //--------------------------------------------------//

    /// <summary>
    /// Runs on its own thread: queues each line the partner sends as a
    /// message, until the connection ends.
    /// </summary>
    private void Read(TcpClient from, StreamReader reader)
    {
        try
        {
            string line;
            while((line = reader.ReadLine()) != null)
            {
                Message msg = Parse(line);
                if(msg != null)
                    Enqueue(msg);
                if(msg is DisconnectMessage)
                    return;
            }
        }
        catch(IOException)
        {
        }
        catch(ObjectDisposedException)
        {
        }

        // The partner went without saying so; after this side's own
        // Disconnect, client no longer holds this connection.
        if(client == from)
            Enqueue(new DisconnectMessage());
    }

    private static Message Parse(string line)
    {
        string[] words = line.Split(' ');
        switch(words[0])
        {
            case "+b":
                return new PlacedMessage(ParsePoint(words), RealStone.RealStoneType.Black);
            case "+w":
                return new PlacedMessage(ParsePoint(words), RealStone.RealStoneType.White);
            case "-b":
            case "-w":
                FreePoint position = ParsePoint(words);
                return position == null ? null : new RemovedMessage(position);
            case "p":
                return new PassMessage();
            case "d":
                return new DisconnectMessage();
            case "t":
                return new TextMessage(line.Substring(Math.Min(2, line.Length)));
            default:
                return null;
        }
    }

    private static FreePoint ParsePoint(string[] words)
    {
        long x, y;
        if(words.Length == 3 && long.TryParse(words[1], out x) && long.TryParse(words[2], out y))
            return new FreePoint(x, y);
        return null;
    }

    private void Enqueue(Message msg)
    {
        lock(messages)
            messages.Enqueue(msg);
    }

    /// <summary>
    /// Returns the oldest message the partner has sent, or null when none waits.
    /// </summary>
    public Message RetrieveMessage()
    {
        lock(messages)
            return messages.Count == 0 ? null : (Message)messages.Dequeue();
    }

    //--------------------------------------------------//

    public class Message
    {
    }

    public class PlacedMessage : Message
    {
        public PlacedMessage(FreePoint position, RealStone.RealStoneType type)
        {
            Position = position;
            Type = type;
        }

        public FreePoint Position { get; }
        public RealStone.RealStoneType Type { get; }
    }

    public class RemovedMessage : Message
    {
        public RemovedMessage(FreePoint position)
        {
            Position = position;
        }

        public FreePoint Position { get; }
    }

    public class PassMessage : Message
    {
    }

    public class TextMessage : Message
    {
        public TextMessage(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public class DisconnectMessage : Message
    {
    }
}

}
