// Stand-in for the Unity socket.io plugin (SocketIOComponent, SocketIOEvent, JSONObject); hands on to the SocketIOClient package.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Common;
using UnityEngine;
using Client = SocketIOClient.SocketIO;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data = null)
        {
            this.name = name;
            this.data = data;
        }

        public override string ToString()
        {
            return name + " " + data;
        }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        static readonly List<SocketIOComponent> s_connected = new List<SocketIOComponent>();

        readonly Dictionary<string, List<Action<SocketIOEvent>>> m_handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly ConcurrentQueue<SocketIOEvent> m_queue = new ConcurrentQueue<SocketIOEvent>();
        Client m_client;
        Task m_sending = Task.CompletedTask;

        static SocketIOComponent()
        {
            EngineHost.FrameHook += Dispatch;
        }

        public string url { get; private set; }

        public void ChangeUrl(string newUrl)
        {
            url = newUrl;
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!m_handlers.TryGetValue(ev, out List<Action<SocketIOEvent>> list))
            {
                m_handlers[ev] = list = new List<Action<SocketIOEvent>>();
            }
            list.Add(callback);
        }

        // url like ws://host:port/socket.io/?EIO=4&transport=websocket
        public void Connect()
        {
            Drop();
            Uri uri = new Uri(url);
            string path = uri.AbsolutePath.TrimEnd('/');
            Client client = new Client(new Uri((uri.Scheme == "wss" ? "https://" : "http://") + uri.Authority), new SocketIOOptions
            {
                Path = path.Length > 0 ? path : "/socket.io",
                Transport = TransportProtocol.WebSocket
            });
            m_client = client;
            client.OnConnected += (s, e) => Enqueue(client, new SocketIOEvent("connect"));
            client.OnDisconnected += (s, reason) => Enqueue(client, new SocketIOEvent("disconnect"));
            client.OnAny((ev, ctx) =>
            {
                JsonElement raw = JsonDocument.Parse(ctx.RawText).RootElement;
                Enqueue(client, new SocketIOEvent(ev, new JSONObject(raw.GetArrayLength() > 1 ? raw[1] : raw)));
                return Task.CompletedTask;
            });
            if (!s_connected.Contains(this))
            {
                s_connected.Add(this);
            }
            m_sending = client.ConnectAsync();
        }

        public void Close()
        {
            if (m_client != null)
            {
                Drop();
                m_queue.Enqueue(new SocketIOEvent("disconnect"));
            }
        }

        public void Emit(string ev, JSONObject data)
        {
            Client client = m_client;
            if (client != null)
            {
                object[] args = { data.ToDictionary() };
                m_sending = m_sending.ContinueWith(t => client.EmitAsync(ev, args)).Unwrap();
            }
        }

        void Enqueue(Client client, SocketIOEvent e)
        {
            if (client == m_client)
            {
                m_queue.Enqueue(e);
            }
        }

        void Drop()
        {
            Client client = m_client;
            m_client = null;
            if (client != null)
            {
                m_sending.ContinueWith(t => client.DisconnectAsync()).Unwrap().ContinueWith(t => client.Dispose());
            }
        }

        static void Dispatch()
        {
            foreach (SocketIOComponent c in s_connected.ToArray())
            {
                if (!c)
                {
                    s_connected.Remove(c);
                    c.Drop();
                    c.m_queue.Clear();
                    continue;
                }
                while (c.m_queue.TryDequeue(out SocketIOEvent e))
                {
                    if (c.m_handlers.TryGetValue(e.name, out List<Action<SocketIOEvent>> list))
                    {
                        foreach (Action<SocketIOEvent> handler in list.ToArray())
                        {
                            handler(e);
                        }
                    }
                }
            }
        }
    }
}

public class JSONObject
{
    readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();

    public JSONObject(Dictionary<string, string> fields)
    {
        m_fields = new Dictionary<string, string>(fields);
    }

    // keeps an object's string, number and bool values as text; nested values are dropped
    internal JSONObject(JsonElement json)
    {
        // A top-level array or plain value gives an empty object in this stub, while the plugin's
        // JSONObject keeps arrays and plain values.
        if (json.ValueKind != JsonValueKind.Object)
        {
            return;
        }
        foreach (JsonProperty p in json.EnumerateObject())
        {
            JsonValueKind k = p.Value.ValueKind;
            if (k == JsonValueKind.String)
            {
                m_fields[p.Name] = p.Value.GetString();
            }
            else if (k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False)
            {
                // Numbers and bools stay text here, so ToDictionary and Emit give them as strings;
                // the plugin's JSONObject keeps their types.
                m_fields[p.Name] = p.Value.GetRawText();
            }
        }
    }

    public Dictionary<string, string> ToDictionary()
    {
        return new Dictionary<string, string>(m_fields);
    }

    public override string ToString()
    {
        return JsonSerializer.Serialize(m_fields);
    }
}
