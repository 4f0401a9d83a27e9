// Stand-in for the game's code-sharing server: it keeps the last ten track codes and sends them to
// the clients as MyNetworkMessages over the networking stand-in's TCP framing, on 127.0.0.1.
// Start: dotnet run --project stubs/SeedServer -- [PORT] ["CODE" ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

public sealed class SeedServer : IDisposable
{
    const short MessageId = 1000;
    readonly TcpListener listener;
    readonly List<string> codes;
    readonly List<Stream> clients = new List<Stream>();
    /// <summary>Counts down each second from 10 to 0; every message carries it.</summary>
    int timer = 10;

    public SeedServer(int port, IEnumerable<string> codes)
    {
        this.codes = codes.TakeLast(10).ToList();
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(Accept);
        Task.Run(Tick);
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public static void Main(string[] args)
    {
        var server = new SeedServer(args.Length > 0 ? int.Parse(args[0]) : 7778, args.Skip(1));
        Console.WriteLine($"Code-sharing server on 127.0.0.1:{server.Port}");
        Thread.Sleep(Timeout.Infinite);
    }

    async Task Accept()
    {
        while (true)
        {
            var stream = (await listener.AcceptTcpClientAsync()).GetStream();
            lock (clients) clients.Add(stream);
            SendList(stream);
            _ = Task.Run(() => Listen(stream));
        }
    }

    /// <summary>"/R" asks for the list; any other SCSeed is a code to keep.</summary>
    void Listen(Stream stream)
    {
        try
        {
            while (true)
            {
                var msg = new MyNetworkMessage();
                msg.Deserialize(new NetworkReader(NetworkClient.ReadFrame(stream).Item2));
                if (msg.SCSeed == "/R") SendList(stream);
                else if (msg.SCSeed != "")
                    lock (codes)
                    {
                        codes.Add(msg.SCSeed);
                        if (codes.Count > 10) codes.RemoveAt(0);
                    }
            }
        }
        catch (Exception) { lock (clients) clients.Remove(stream); }
    }

    async Task Tick()
    {
        while (true)
        {
            await Task.Delay(1000);
            timer = timer == 0 ? 10 : timer - 1;
            Stream[] all;
            lock (clients) all = clients.ToArray();
            foreach (var stream in all)
            {
                Send(stream, "Timer");
                if (timer == 0) SendList(stream);
            }
        }
    }

    /// <summary>A message "/R", then one "Seed:CODE" message per code.</summary>
    void SendList(Stream stream)
    {
        string[] list;
        lock (codes) list = codes.ToArray();
        Send(stream, "/R");
        foreach (var code in list) Send(stream, "Seed:" + code);
    }

    void Send(Stream stream, string text)
    {
        try { NetworkClient.WriteFrame(stream, MessageId, new MyNetworkMessage { message = text, TimerValue = timer }); }
        catch (Exception) { }
    }

    public void Dispose()
    {
        listener.Stop();
        lock (clients) clients.ForEach(c => c.Close());
    }
}
