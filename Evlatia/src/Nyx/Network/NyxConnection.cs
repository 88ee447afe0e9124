using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evlatia;
using Evlatia.Network;

namespace Nyx.Network
{
    /// <summary>
    /// A TCP connection that carries many tasks. Each frame is
    /// Int32 length of the rest | Int16 task type | Int32 sender's task index | Int32 request id | byte kind | payload.
    /// Replies go straight to the waiting request; requests and commands are handled one after
    /// another, in the order they came, by the task of their type.
    /// </summary>
    public class NyxConnection
    {
        internal enum FrameKind : byte { Request = 0, Reply = 1, Command = 2, Detach = 3 }

        private const int HeaderLength = 11;
        private static int lastId;

        private TcpClient client;
        private NetworkStream stream;
        private readonly object writeLock = new object();
        private readonly object stateLock = new object();
        private readonly Dictionary<short, MultitaskHandler> tasks = new Dictionary<short, MultitaskHandler>();
        private readonly ConcurrentDictionary<int, TaskCompletionSource<byte[]>> pending = new ConcurrentDictionary<int, TaskCompletionSource<byte[]>>();
        private readonly BlockingCollection<Frame> incoming = new BlockingCollection<Frame>();
        private int lastRequestId;
        private volatile ConnectionState state = ConnectionState.Closed;
        private DateTime lastActivity = DateTime.MinValue;

        private class Frame
        {
            public short TaskType;
            public int Sender;
            public int RequestId;
            public FrameKind Kind;
            public byte[] Payload;
        }

        public NyxConnection()
        {
            ID = Interlocked.Increment(ref lastId);
        }

        /// <summary>
        /// Number of this connection in this process.
        /// </summary>
        public int ID { get; }

        /// <summary>
        /// The session the accepting side gave this connection; empty until the channel learns it.
        /// </summary>
        public string SessionId { get; internal set; } = "";

        public void Connect(IPEndPoint endpoint)
        {
            var tcp = new TcpClient(endpoint.AddressFamily);
            tcp.Connect(endpoint);
            Start(tcp);
        }

        internal void Start(TcpClient tcp)
        {
            tcp.NoDelay = true;
            client = tcp;
            stream = tcp.GetStream();
            lastActivity = DateTime.Now;
            state = ConnectionState.Open;
            new Thread(ReadLoop) { IsBackground = true, Name = "NyxConnection " + ID + " read" }.Start();
            new Thread(DispatchLoop) { IsBackground = true, Name = "NyxConnection " + ID + " tasks" }.Start();
        }

        /// <summary>
        /// Open while the connection works; Broken once the other side has gone; Closed after Close.
        /// </summary>
        public ConnectionState GetState() => state;

        /// <summary>
        /// When a frame was last sent or received.
        /// </summary>
        public DateTime GetLastActivity() => lastActivity;

        public void RegisterService(MultitaskHandler task)
        {
            lock (tasks)
                tasks[task.TaskType] = task;
            task.Connection = this;
        }

        public void Attach(MultitaskHandler task) => RegisterService(task);

        public void Close()
        {
            Shutdown(ConnectionState.Closed);
        }

        internal void Unregister(MultitaskHandler task, string reason)
        {
            lock (tasks)
            {
                if (tasks.TryGetValue(task.TaskType, out var registered) && registered == task)
                    tasks.Remove(task.TaskType);
            }
            task.Connection = null;
            Send(task, FrameKind.Detach, 0, Encoding.UTF8.GetBytes(reason ?? ""));
        }

        /// <summary>
        /// The task that serves incoming messages of a type this side has none registered for.
        /// </summary>
        internal virtual MultitaskHandler CreateTask(short taskType) => null;

        internal byte[] Request(MultitaskHandler task, byte[] data, int timeoutMs)
        {
            int id = Interlocked.Increment(ref lastRequestId);
            var reply = new TaskCompletionSource<byte[]>();
            pending[id] = reply;
            try
            {
                if (state != ConnectionState.Open || !Send(task, FrameKind.Request, id, data) || !reply.Task.Wait(timeoutMs))
                    return TaskSignals.ErrorSignal;
                return reply.Task.Result;
            }
            finally
            {
                pending.TryRemove(id, out _);
            }
        }

        internal bool Send(MultitaskHandler task, FrameKind kind, int requestId, byte[] payload)
        {
            return Write(task.TaskType, task.LocalIndex, requestId, kind, payload);
        }

        private bool Write(short taskType, int sender, int requestId, FrameKind kind, byte[] payload)
        {
            payload = payload ?? new byte[0];
            var frame = new ByteBuffer();
            frame.Append(HeaderLength - 4 + payload.Length);
            frame.Append(taskType);
            frame.Append(sender);
            frame.Append(requestId);
            frame.Append((byte)kind);
            frame.Append(payload);
            byte[] bytes = frame.ToArray();
            try
            {
                lock (writeLock)
                    stream.Write(bytes, 0, bytes.Length);
                lastActivity = DateTime.Now;
                return true;
            }
            catch (Exception)
            {
                Shutdown(ConnectionState.Broken);
                return false;
            }
        }

        /// <summary>
        /// Ends the connection once; every request still waiting gets TaskSignals.ErrorSignal.
        /// </summary>
        private void Shutdown(ConnectionState newState)
        {
            lock (stateLock)
            {
                if (state != ConnectionState.Open)
                    return;
                state = newState;
            }
            client.Close();
            incoming.CompleteAdding();
            foreach (var reply in pending.Values)
                reply.TrySetResult(TaskSignals.ErrorSignal);
        }

        private void ReadLoop()
        {
            try
            {
                var reader = new BinaryReader(stream);
                while (true)
                {
                    int length = reader.ReadInt32();
                    var frame = new Frame
                    {
                        TaskType = reader.ReadInt16(),
                        Sender = reader.ReadInt32(),
                        RequestId = reader.ReadInt32(),
                        Kind = (FrameKind)reader.ReadByte(),
                    };
                    frame.Payload = reader.ReadBytes(length - (HeaderLength - 4));
                    if (frame.Payload.Length != length - (HeaderLength - 4))
                        throw new EndOfStreamException();
                    lastActivity = DateTime.Now;
                    if (frame.Kind == FrameKind.Reply)
                    {
                        if (pending.TryGetValue(frame.RequestId, out var reply))
                            reply.TrySetResult(frame.Payload);
                    }
                    else
                        incoming.Add(frame);
                }
            }
            catch (Exception)
            {
                Shutdown(ConnectionState.Broken);
            }
        }

        private void DispatchLoop()
        {
            foreach (var frame in incoming.GetConsumingEnumerable())
            {
                MultitaskHandler task;
                lock (tasks)
                    tasks.TryGetValue(frame.TaskType, out task);
                if (frame.Kind == FrameKind.Detach)
                {
                    if (task != null)
                    {
                        lock (tasks)
                            tasks.Remove(frame.TaskType);
                        task.Connection = null;
                    }
                    DebugLogging.Log("TASK_DETACH\t" + frame.TaskType + "\t" + ID + "\t" + Encoding.UTF8.GetString(frame.Payload));
                    continue;
                }
                if (task == null && (task = CreateTask(frame.TaskType)) != null)
                    RegisterService(task);

                byte[] answer;
                if (task == null)
                    answer = TaskSignals.ErrorSignal;
                else
                {
                    task.RemoteIndex = frame.Sender;
                    try
                    {
                        answer = task.ServerHandleData(frame.Payload);
                    }
                    catch (Exception)
                    {
                        answer = TaskSignals.ErrorSignal;
                    }
                }
                if (frame.Kind == FrameKind.Request)
                    Write(frame.TaskType, task == null ? 0 : task.LocalIndex, frame.RequestId, FrameKind.Reply, answer);
            }
        }
    }
}
