// Stand-in for the in-memory data grid server: the REST connector's part, whose worker is not in the tree.
// A twin whose messages came through the messaging API (Aldator.Modules.WebService.Messaging.Api) sends its answers back to the REST connector's
// namespace; with no worker listening there, the server keeps them per twin under "{model}__{twin id}" as one
// camel-case JSON array of {timestamp, message}, which Aldator.Modules.WebService.Messaging.Api reads with the server invoke Get and acknowledges
// with Increment (see PROTOCOL.md).
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Aldator.Client.KeyEncoding;
using GridWire;

namespace StateServer
{
    public sealed partial class StoredObject
    {
        /// <summary>How many answers the REST connector keeps in this object, and how many of them the last Get returned.</summary>
        public int AnswerCount, AnswersRead;
    }
}

namespace StateServer.Commands
{
    internal static class RestConnectorAnswers
    {
        /// <summary>The app id of the namespace "__aldator_RESTConnector".</summary>
        public static readonly string AppId = "__aldator_RESTConnector".ToAppId().ToString();

        /// <summary>Keeps the messages of a posted event (info: the event info's JSON, payload: a message list) after the sending twin's earlier answers.</summary>
        public static string Keep(Grid g, string info, byte[] payload)
        {
            var e = JsonNode.Parse(info);
            var ns = g.GetNamespace(uint.Parse(AppId));
            var model = g.GetNamespace((uint)e["senderAppId"]);
            lock (g.Sync)
            {
                string key = Wire.B64(model.Name + "__" + (string)e["targetId"]);
                var now = DateTime.UtcNow;
                if (!ns.Objects.TryGetValue(key, out var o)) ns.Objects[key] = o = new StoredObject { Key = key, Value = Encoding.UTF8.GetBytes("[]"), Created = now };
                var answers = JsonNode.Parse(o.Value).AsArray();
                // The message list: check code, version, reserved byte, type and count, then each message as check code, length and bytes.
                var r = new BinaryReader(new MemoryStream(payload));
                r.ReadBytes(6);
                for (int n = r.ReadInt16(); n > 0; n--)
                {
                    r.ReadInt16();
                    answers.Add(new JsonObject { ["timestamp"] = DateTimeOffset.UtcNow, ["message"] = Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())) });
                }
                o.Value = JsonSerializer.SerializeToUtf8Bytes(answers);
                o.AnswerCount = answers.Count;
                CacheCommands.Written(g, ns, o, now);
            }
            return "Delivered";
        }

        /// <summary>Drops the answers that the last Get returned (under Sync); the object goes once none is left. Returns what is left.</summary>
        public static byte[] Acknowledge(Grid g, Namespace ns, StoredObject o)
        {
            if (o.AnswersRead == 0) return o.Value;
            var answers = JsonNode.Parse(o.Value).AsArray();
            for (int i = 0; i < o.AnswersRead; i++) answers.RemoveAt(0);
            o.AnswerCount = answers.Count;
            o.AnswersRead = 0;
            if (answers.Count == 0)
            {
                g.RemoveObject(ns, o);
                return null;
            }
            o.Value = JsonSerializer.SerializeToUtf8Bytes(answers);
            CacheCommands.Written(g, ns, o, DateTime.UtcNow);
            return o.Value;
        }
    }
}
