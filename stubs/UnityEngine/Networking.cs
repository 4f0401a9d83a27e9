// Stand-in for the Unity engine's networking (UnityEngine.Networking, UNet-shaped): a client that
// carries length-framed messages over TCP on loopback. Connecting, each message received and a refused
// or closed connection reach the registered handlers inside the frame loop, on the main thread.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("SeedServer")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine.Networking
{
    public enum QosType { ReliableFragmented, UnreliableFragmented }

    public class ConnectionConfig
    {
        int channels;
        /// <summary>
        /// The QoS type is ignored. The returned channel is only a running count, and every message
        /// travels on the one reliable, ordered TCP stream, unlike UNet, which honors unreliable
        /// channels.
        /// </summary>
        public byte AddChannel(QosType value) => (byte)channels++;
    }

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        internal short msgType;
        internal byte[] data;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(new NetworkReader(data));
            return msg;
        }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    /// <summary>Strings as a packed length and UTF-8 bytes (null as empty); packed integers seven bits a byte.</summary>
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();

        public void Write(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? "");
            WritePackedUInt32((uint)bytes.Length);
            stream.Write(bytes);
        }

        public void WritePackedUInt32(uint value)
        {
            for (; value >= 0x80; value >>= 7) stream.WriteByte((byte)(value | 0x80));
            stream.WriteByte((byte)value);
        }

        internal byte[] ToArray() => stream.ToArray();
    }

    public class NetworkReader
    {
        readonly byte[] data;
        int position;

        internal NetworkReader(byte[] data) => this.data = data;

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = data[position++];
                value |= (uint)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
        }

        public string ReadString()
        {
            int length = (int)ReadPackedUInt32();
            var s = Encoding.UTF8.GetString(data, position, length);
            position += length;
            return s;
        }
    }

    public class NetworkClient
    {
        internal static readonly List<NetworkClient> clients = new List<NetworkClient>();
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        readonly ConcurrentQueue<NetworkMessage> inbox = new ConcurrentQueue<NetworkMessage>();
        TcpClient tcp;

        public NetworkClient() => clients.Add(this);

        /// <summary>
        /// Always true. The config and connection limit are ignored, whereas UNet's client applies
        /// them.
        /// </summary>
        public bool Configure(ConnectionConfig config, int maxConnections) => true;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;

        public void Connect(string serverIp, int serverPort)
        {
            var connection = tcp = new TcpClient();
            Task.Run(async () =>
            {
                try
                {
                    await connection.ConnectAsync(serverIp, serverPort);
                    inbox.Enqueue(new NetworkMessage { msgType = MsgType.Connect });
                    var stream = connection.GetStream();
                    while (true)
                    {
                        var (type, data) = ReadFrame(stream);
                        inbox.Enqueue(new NetworkMessage { msgType = type, data = data });
                    }
                }
                catch (Exception) { }
                inbox.Enqueue(new NetworkMessage { msgType = MsgType.Disconnect });
            });
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (tcp?.Connected != true) return false;
            try
            {
                WriteFrame(tcp.GetStream(), msgType, msg);
                return true;
            }
            catch (IOException) { return false; }
        }

        internal static void Dispatch()
        {
            foreach (var client in clients.ToList())
                while (client.inbox.TryDequeue(out var msg))
                    if (client.handlers.TryGetValue(msg.msgType, out var handler))
                    {
                        try { handler(msg); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
        }

        internal static void CloseAll()
        {
            foreach (var client in clients) client.tcp?.Close();
            clients.Clear();
        }

        // A frame: the body's length (4 bytes), the message type (2 bytes), the body.
        internal static void WriteFrame(Stream stream, short msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            var body = writer.ToArray();
            var frame = new byte[6 + body.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, body.Length);
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(4), msgType);
            body.CopyTo(frame, 6);
            lock (stream) stream.Write(frame);
        }

        internal static (short, byte[]) ReadFrame(Stream stream)
        {
            var head = new byte[6];
            stream.ReadExactly(head);
            var body = new byte[BinaryPrimitives.ReadInt32LittleEndian(head)];
            stream.ReadExactly(body);
            return (BinaryPrimitives.ReadInt16LittleEndian(head.AsSpan(4)), body);
        }
    }
}
