// Stand-in for a MongoDB server, which no package registry here serves: it speaks the MongoDB
// wire protocol (OP_QUERY and OP_MSG) on 127.0.0.1 far enough for MongoDB.Driver: the
// handshake (hello, isMaster, buildInfo, ping, endSessions) and serverStatus, which it answers
// from its own live counters. Usage: mono MongoServer.exe [port], 27017 by default.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    class Program
    {
        const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;
        static readonly DateTime started = DateTime.UtcNow;
        static readonly object counterLock = new object();
        static long bytesIn, bytesOut, requests, currentConnections, totalConnections, lookups, misses;
        static int lastReplyId;
        static readonly Dictionary<string, long> opcounters = new Dictionary<string, long>
        {
            { "insert", 0 }, { "query", 0 }, { "update", 0 }, { "delete", 0 }, { "getmore", 0 }, { "command", 0 }
        };
        static readonly Dictionary<string, string> opcounterOfCommand = new Dictionary<string, string>
        {
            { "insert", "insert" }, { "find", "query" }, { "update", "update" }, { "delete", "delete" }, { "getMore", "getmore" }
        };
        static readonly Dictionary<string, Func<BsonDocument, BsonDocument>> commands = new Dictionary<string, Func<BsonDocument, BsonDocument>>(StringComparer.OrdinalIgnoreCase)
        {
            { "hello", Hello }, { "isMaster", Hello }, { "buildInfo", BuildInfo }, { "ping", c => new BsonDocument() },
            { "endSessions", c => new BsonDocument() }, { "serverStatus", ServerStatus }
        };

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 27017;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("MongoDB stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            Interlocked.Increment(ref currentConnections);
            Interlocked.Increment(ref totalConnections);
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    while (true)
                    {
                        byte[] header = ReadExactly(stream, 16);
                        if (header == null) return;
                        int length = BitConverter.ToInt32(header, 0), requestId = BitConverter.ToInt32(header, 4), opCode = BitConverter.ToInt32(header, 12);
                        byte[] body = ReadExactly(stream, length - 16);
                        if (body == null) return;
                        Interlocked.Add(ref bytesIn, length);
                        Interlocked.Increment(ref requests);
                        // Opcodes other than OP_MSG and OP_QUERY end the connection here without a
                        // reply. A real MongoDB server also handles others, such as OP_COMPRESSED.
                        byte[] reply = opCode == OpMsg ? ReplyToMsg(body, requestId) : opCode == OpQuery ? ReplyToQuery(body, requestId) : null;
                        if (reply == null) return;
                        stream.Write(reply, 0, reply.Length);
                        Interlocked.Add(ref bytesOut, reply.Length);
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                Interlocked.Decrement(ref currentConnections);
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }

        /// <summary>OP_MSG: flag bits, then a kind 0 section with the command document.</summary>
        static byte[] ReplyToMsg(byte[] body, int requestId)
        {
            int offset = 4;
            BsonDocument command = null;
            // Only the kind 0 section is read, and the flag bits are ignored. A real server also
            // merges kind 1 document sequences into the command.
            while (offset < body.Length && command == null)
            {
                byte kind = body[offset++];
                int size = BitConverter.ToInt32(body, offset);
                if (kind == 0) command = BsonSerializer.Deserialize<BsonDocument>(body.Skip(offset).Take(size).ToArray());
                offset += size;
            }
            byte[] document = Run(command).ToBson();
            return Message(OpMsg, requestId, new byte[4], new byte[] { 0 }, document);
        }

        /// <summary>OP_QUERY on a $cmd collection: flags, collection name, skip, limit, command.</summary>
        static byte[] ReplyToQuery(byte[] body, int requestId)
        {
            int offset = Array.IndexOf(body, (byte)0, 4) + 1 + 8;
            int size = BitConverter.ToInt32(body, offset);
            BsonDocument command = BsonSerializer.Deserialize<BsonDocument>(body.Skip(offset).Take(size).ToArray());
            if (command.Contains("$query")) command = command["$query"].AsBsonDocument;
            byte[] document = Run(command).ToBson();
            return Message(OpReply, requestId, new byte[4], BitConverter.GetBytes(0L), BitConverter.GetBytes(0), BitConverter.GetBytes(1), document);
        }

        static byte[] Message(int opCode, int responseTo, params byte[][] parts)
        {
            byte[] content = parts.SelectMany(p => p).ToArray();
            return BitConverter.GetBytes(16 + content.Length).Concat(BitConverter.GetBytes(Interlocked.Increment(ref lastReplyId)))
                .Concat(BitConverter.GetBytes(responseTo)).Concat(BitConverter.GetBytes(opCode)).Concat(content).ToArray();
        }

        static BsonDocument Run(BsonDocument command)
        {
            string name = command.GetElement(0).Name;
            Func<BsonDocument, BsonDocument> handler;
            lock (counterLock)
            {
                string counter;
                opcounters[opcounterOfCommand.TryGetValue(name, out counter) ? counter : "command"]++;
                lookups++;
                if (!commands.TryGetValue(name, out handler)) misses++;
            }
            if (handler == null)
            {
                // Only the commands in the table are known here. Every other command, such as find
                // or insert, gets CommandNotFound, whereas a real server runs it.
                return new BsonDocument { { "ok", 0.0 }, { "errmsg", "no such command: '" + name + "'" }, { "code", 59 }, { "codeName", "CommandNotFound" } };
            }
            BsonDocument reply = handler(command);
            reply["ok"] = 1.0;
            return reply;
        }

        static BsonDocument Hello(BsonDocument command)
        {
            return new BsonDocument
            {
                { "helloOk", true }, { "isWritablePrimary", true }, { "ismaster", true },
                { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 },
                { "localTime", DateTime.UtcNow }, { "connectionId", (int)Interlocked.Read(ref totalConnections) },
                { "minWireVersion", 0 }, { "maxWireVersion", 17 }, { "readOnly", false }
            };
        }

        static BsonDocument BuildInfo(BsonDocument command)
        {
            // The version is fixed at 6.0.0 here, while a real server reports its own build.
            return new BsonDocument { { "version", "6.0.0" }, { "versionArray", new BsonArray { 6, 0, 0, 0 } }, { "bits", IntPtr.Size * 8 }, { "maxBsonObjectSize", 16 * 1024 * 1024 } };
        }

        /// <summary>
        /// The sections from the stand-in's own counters; a section set to 0 in the command is
        /// left out.
        /// </summary>
        static BsonDocument ServerStatus(BsonDocument command)
        {
            Process self = Process.GetCurrentProcess();
            const long mb = 1024 * 1024;
            BsonDocument status = new BsonDocument
            {
                { "host", Dns.GetHostName() }, { "version", "6.0.0" }, { "process", "MongoServer" }, { "pid", self.Id },
                { "uptime", (DateTime.UtcNow - started).TotalSeconds }, { "localTime", DateTime.UtcNow }
            };
            lock (counterLock)
            {
                BsonDocument opcounterDocument = new BsonDocument(opcounters.Select(c => new BsonElement(c.Key, c.Value)));
                // opcountersRepl is always zero here, while a real server counts replicated
                // operations.
                BsonDocument replicated = new BsonDocument(opcounters.Select(c => new BsonElement(c.Key, 0L)));
                // indexCounters here counts command lookups in the handler table, not index
                // accesses. connections.available is 1000 minus the current count, while a real
                // server derives it from its connection limit.
                BsonDocument[] sections =
                {
                    new BsonDocument("mem", new BsonDocument { { "bits", IntPtr.Size * 8 }, { "resident", self.WorkingSet64 / mb }, { "virtual", self.VirtualMemorySize64 / mb }, { "mapped", MappedBytes() / mb } }),
                    new BsonDocument("network", new BsonDocument { { "bytesIn", Interlocked.Read(ref bytesIn) }, { "bytesOut", Interlocked.Read(ref bytesOut) }, { "numRequests", Interlocked.Read(ref requests) } }),
                    new BsonDocument("opcounters", opcounterDocument),
                    new BsonDocument("opcountersRepl", replicated),
                    new BsonDocument("connections", new BsonDocument { { "current", Interlocked.Read(ref currentConnections) }, { "available", 1000 - Interlocked.Read(ref currentConnections) }, { "totalCreated", Interlocked.Read(ref totalConnections) } }),
                    new BsonDocument("indexCounters", new BsonDocument { { "accesses", lookups }, { "hits", lookups - misses }, { "misses", misses } })
                };
                foreach (BsonDocument section in sections)
                {
                    BsonElement element = section.GetElement(0);
                    BsonValue wanted;
                    if (!command.TryGetValue(element.Name, out wanted) || wanted.ToDouble() != 0)
                    {
                        status.Add(element);
                    }
                }
            }
            return status;
        }

        /// <summary>The size of the files that this process has mapped, from /proc/self/maps.</summary>
        static long MappedBytes()
        {
            if (!File.Exists("/proc/self/maps")) return 0;
            return File.ReadLines("/proc/self/maps").Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length > 5 && f[4] != "0")
                .Sum(f => { string[] range = f[0].Split('-'); return Convert.ToInt64(range[1], 16) - Convert.ToInt64(range[0], 16); });
        }
    }
}
