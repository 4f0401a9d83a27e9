/*
 * Connects to a seed server over UNET, shows the seeds it sends on ten buttons, and hands a chosen
 * seed to PreCalculate. Start calls CreateClient, which registers the connect, disconnect and
 * message handlers and then connects. OnMessageReceived fills RecievedSeeds and PublicTimer, and
 * Update copies them into the button labels and the status text. RefreshSeedList and SendSeed send
 * requests back on the same message ID. MyNetworkMessage is the one payload type used in both
 * directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using ModTool.Interface;


//clientscript stuff is here!

//client script is just used for connecting to the server and displaying seeds
public class Client : ModBehaviour
{
    private NetworkClient client;
    public string OutgoingSeed;
    public Text[] Seedbuttons;
    public InputField Rtimer;
    public PreCalculate m_PreCal;

    public int port = 7778;

    public string ip = "203.0.113.25";

    /// <summary>
    /// One ID carries the hello, refresh requests, outgoing seeds and incoming seed lines alike.
    /// </summary>
    private short messageID = 1000;

    public List<string> RecievedSeeds = new List<string>();
    public int PublicTimer = 10;
    /// <summary>
    /// Set on connect and cleared on disconnect; while false, Update leaves Rtimer showing the
    /// connection status.
    /// </summary>
    bool ConnectToServer = false;

    private void Start()
    {
        CreateClient();
        Rtimer.text = "Connecting to server...";
    }

    /// <summary>
    /// Each ButtonN copies the label of button N-1 into SeedInput before CreateFromSeedV2 runs, so
    /// Seedbuttons needs at least ten entries.
    /// </summary>
    public void Button1() {
        m_PreCal.SeedInput = Seedbuttons[0].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button2() {
        m_PreCal.SeedInput = Seedbuttons[1].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button3() {
        m_PreCal.SeedInput = Seedbuttons[2].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button4() {
        m_PreCal.SeedInput = Seedbuttons[3].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button5() {
        m_PreCal.SeedInput = Seedbuttons[4].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button6() {
        m_PreCal.SeedInput = Seedbuttons[5].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button7() {
        m_PreCal.SeedInput = Seedbuttons[6].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button8() {
        m_PreCal.SeedInput = Seedbuttons[7].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button9() {
        m_PreCal.SeedInput = Seedbuttons[8].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button10() {
        m_PreCal.SeedInput = Seedbuttons[9].text;
        m_PreCal.CreateFromSeedV2();
    }

    private void CreateClient()
    {
        ConnectionConfig config = new ConnectionConfig();
        config.AddChannel(QosType.ReliableFragmented);
        config.AddChannel(QosType.UnreliableFragmented);

        client = new NetworkClient();
        // Channel 0 is reliable fragmented and channel 1 unreliable fragmented; the second
        // argument allows one connection.
        client.Configure(config, 1);
        RegisterHandlers();
        client.Connect(ip, port);
    }

    private void RegisterHandlers()
    {
        client.RegisterHandler(messageID, OnMessageReceived);
        client.RegisterHandler(MsgType.Connect, OnConnected);
        client.RegisterHandler(MsgType.Disconnect, OnDisconnected);
    }

    private void Update()
    {
        // Labels are rewritten only once the list holds exactly one seed per button; with ten
        // buttons, nine received seeds leave the old labels in place.
        if (RecievedSeeds.Count == Seedbuttons.Length)
        {
            for (int i = 0; i < Seedbuttons.Length; i++)
            {
                Seedbuttons[i].text = RecievedSeeds[i];
            }
        }

        if(ConnectToServer)
        {
            if (PublicTimer == 0)
            {
                Rtimer.text = "RETRIEVING SEED LIST";
            }
            else
            {
                Rtimer.text = "Refreshing seed list in:" + PublicTimer.ToString();
            }
        }
    }

    private void OnConnected(NetworkMessage message)
    {
        MyNetworkMessage msg = new MyNetworkMessage();
        msg.message = "Hello server!";
        ConnectToServer = true;
        client.Send(messageID, msg);
    }

    public void RefreshSeedList() {
        MyNetworkMessage msg = new MyNetworkMessage();
        // Sends the literal "/R" in SCSeed, the same marker this client looks for in incoming
        // text.
        msg.SCSeed = "/R";
        client.Send(messageID, msg);
    }

    public void SendSeed()
    {
        MyNetworkMessage msg = new MyNetworkMessage();
        msg.SCSeed = OutgoingSeed;
        client.Send(messageID, msg);
    }

    private void OnDisconnected(NetworkMessage message)
    {
        Debug.Log("Server is offline");
        ConnectToServer = false;
        Rtimer.text = "Server is offline";
    }

    private void OnMessageReceived(NetworkMessage netMessage)
    {
        MyNetworkMessage msg = netMessage.ReadMessage<MyNetworkMessage>();
        // Every message, whatever its text, overwrites the countdown value.
        PublicTimer = msg.TimerValue;

        // Both checks run, so a message containing both "/R" and "Seed:" clears the list and then
        // adds one entry.
        if(msg.message.Contains("/R"))
        {
            RecievedSeeds.Clear();
        }
        if (msg.message.Contains("Seed:"))
        {
            // Keeps the text between the first and second colon; for "Seed:abc" that is "abc".
            RecievedSeeds.Add(msg.message.Split(':')[1]);
        }
    }
}

//This is shared with the server.
public class MyNetworkMessage : MessageBase
{
    public string message;
    public string SCSeed;
    public int TimerValue;
    public string RecentSeeds;

    /// <summary>
    /// Writes fields in the order Deserialize reads them; changing one side without the other
    /// shifts every later field.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(message);
        writer.Write(SCSeed);
        // The int is cast to uint for packing and cast back on read, so a negative value such as
        // -1 comes back unchanged.
        writer.WritePackedUInt32((uint)TimerValue);

        writer.Write(RecentSeeds);
    }

    public override void Deserialize(NetworkReader reader)
    {
        message = reader.ReadString();
        SCSeed = reader.ReadString();
        TimerValue = (int)reader.ReadPackedUInt32();

        RecentSeeds = reader.ReadString();
    }
}
