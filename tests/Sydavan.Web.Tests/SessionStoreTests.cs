/*
 * Runs three scenarios of the encrypted session-state provider through a SessionScenarios object
 * created inside a fresh AppDomain. Each scenario runs on the other side of a remoting proxy and
 * reports back only a string. The domain is unloaded after every test. The scenarios read the
 * provider's stored bytes directly to prove the value is encrypted. They also corrupt those bytes
 * to check that the provider replaces the session, and wait for the expire callback to receive
 * decrypted items.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;
using System.Web.SessionState;
using Sydavan.Client;
using Sydavan.Tests;
using Xunit;

namespace Sydavan.Web.Tests
{
    /// <summary>
    /// Runs the encrypted session-state provider in an application domain of its own whose
    /// configuration file is this assembly's (it holds the sydavanEncryptedSessions section).
    /// </summary>
    public class SessionStoreTests
    {
        /// <summary>
        /// Starting the server first sets the process-wide environment variables, which the new
        /// domain sees as well.
        /// </summary>
        private static T InConfiguredDomain<T>(Func<SessionScenarios, T> run)
        {
            GridServer.EnsureStarted();
            string dll = typeof(SessionStoreTests).Assembly.Location;
            var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(dll), ConfigurationFile = dll + ".config" };
            AppDomain domain = AppDomain.CreateDomain("sessions-" + Guid.NewGuid().ToString("N"), null, setup);
            try
            {
                // CreateInstanceAndUnwrap returns a proxy because SessionScenarios derives from
                // MarshalByRefObject, so every scenario call executes inside the configured
                // domain.
                var scenarios = (SessionScenarios)domain.CreateInstanceAndUnwrap(typeof(SessionScenarios).Assembly.FullName, typeof(SessionScenarios).FullName);
                return run(scenarios);
            }
            finally
            {
                // Unloading in finally discards the domain and its provider even when a scenario
                // throws.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void SessionsAreStoredEncryptedReadAndLocked()
        {
            Assert.Equal("ok", InConfiguredDomain(s => s.StoreReadAndLock()));
        }

        [Fact]
        public void ATamperedSessionIsReplacedByANewOne()
        {
            Assert.Equal("ok", InConfiguredDomain(s => s.Tamper()));
        }

        [Fact]
        public void ExpiredSessionsReachTheExpireCallbackDecrypted()
        {
            Assert.Equal("ok", InConfiguredDomain(s => s.Expire()));
        }
    }

    /// <summary>The scenarios, run inside the configured domain; each returns "ok" or what went wrong.</summary>
    public class SessionScenarios : MarshalByRefObject
    {
        private readonly SydavanEncryptedStoreProvider _provider = new SydavanEncryptedStoreProvider();
        /// <summary>
        /// A fresh namespace per instance keeps session ids such as "s1" apart between tests.
        /// </summary>
        private readonly string _ns = "sessions-" + Guid.NewGuid().ToString("N");

        public SessionScenarios()
        {
            _provider.Initialize("sessions", new NameValueCollection { { "namespace", _ns } });
        }

        private void StoreNew(string id, string value, int timeoutMinutes)
        {
            SessionStateStoreData data = _provider.CreateNewStoreData(null, timeoutMinutes);
            data.Items["user"] = value;
            // A null lock id with newItem true stores the session as new without holding a lock.
            _provider.SetAndReleaseItemExclusive(null, id, data, null, true);
        }

        private SessionStateStoreData Read(string id, bool exclusive, out bool locked, out object lockId)
        {
            TimeSpan age;
            SessionStateActions actions;
            return exclusive
                ? _provider.GetItemExclusive(null, id, out locked, out age, out lockId, out actions)
                : _provider.GetItem(null, id, out locked, out age, out lockId, out actions);
        }

        /// <summary>
        /// Rebuilds the key under which the provider keeps the session id, so the scenarios can
        /// read and write the stored bytes without going through the provider.
        /// </summary>
        private StateServerKey StoredKey(string id)
        {
            var ns = ApplicationNamespace.GetNamespaceFor(_ns, false);
            return new StateServerKey(ns.AppId, ns.CreateKey(id).ToByteArray(), id, true);
        }

        public string StoreReadAndLock()
        {
            bool locked;
            object lockId, other;
            StoreNew("s1", "secret-value", 20);

            // The raw bytes are decoded as UTF-8; if the plain value shows up in them, the session
            // was not encrypted.
            byte[] raw = new DataAccessor(StoredKey("s1"), false).Read().Bytes;
            if (Encoding.UTF8.GetString(raw).Contains("secret-value")) return "stored in plain text";

            SessionStateStoreData data = Read("s1", true, out locked, out lockId);
            // The first exclusive read must succeed unlocked, hand out a lock id and decrypt the
            // value.
            if (locked || lockId == null || (string)data.Items["user"] != "secret-value") return "exclusive read failed";
            // While that lock is held, both a second exclusive read and a shared read must return
            // null and report locked.
            if (Read("s1", true, out locked, out other) != null || !locked) return "second exclusive read got the session";
            if (Read("s1", false, out locked, out other) != null || !locked) return "shared read of a locked session got it";

            data.Items["user"] = "changed";
            // Passing the held lock id with newItem false stores the change and releases the lock,
            // which the following shared read checks.
            _provider.SetAndReleaseItemExclusive(null, "s1", data, lockId, false);
            data = Read("s1", false, out locked, out other);
            if (locked || (string)data.Items["user"] != "changed") return "update was not stored or lock not released";

            // RemoveItem needs the lock id from a fresh exclusive read.
            data = Read("s1", true, out locked, out lockId);
            _provider.RemoveItem(null, "s1", lockId, data);
            return Read("s1", false, out locked, out other) == null ? "ok" : "removed session still there";
        }

        public string Tamper()
        {
            bool locked;
            object lockId;
            StoreNew("s2", "secret-value", 20);
            // RawAccessor writes the byte array unchanged, so the corrupted ciphertext is stored
            // exactly as modified.
            var da = new RawAccessor(StoredKey("s2"));
            byte[] raw = da.Read().Bytes;
            // The last byte of the second-to-last cipher block decides the padding of the last block.
            raw[raw.Length - 17] ^= 0xFF;
            da.Put(new PutParams { CreateInfo = new CreateInfo() }, raw);

            // After tampering, the provider must still return a session, but an empty one instead
            // of the old items.
            SessionStateStoreData data = Read("s2", false, out locked, out lockId);
            if (data == null) return "no session returned";
            return data.Items.Count == 0 ? "ok" : "tampered session accepted: " + data.Items["user"];
        }

        public string Expire()
        {
            string expiredId = null, expiredValue = null;
            var done = new ManualResetEventSlim();
            // The callback records the id and the decrypted "user" item, then releases the wait
            // below.
            _provider.SetItemExpireCallback((id, item) =>
            {
                expiredId = id;
                expiredValue = (string)item.Items["user"];
                done.Set();
            });
            // A one-minute timeout gives the expiry up to 90 seconds to arrive.
            StoreNew("s3", "secret-value", 1);
            if (!done.Wait(TimeSpan.FromSeconds(90))) return "no expiry callback";
            if (expiredId != "s3" || expiredValue != "secret-value") return "callback got " + expiredId + "/" + expiredValue;
            bool locked;
            object lockId;
            // The short pause gives the store time to drop the expired session after the callback
            // before the read checks that it is gone.
            Thread.Sleep(500);
            return Read("s3", false, out locked, out lockId) == null ? "ok" : "expired session still there";
        }

        private sealed class RawAccessor : DataAccessor
        {
            public RawAccessor(StateServerKey key) : base(key, false) { }
            /// <summary>
            /// Writes the byte array directly instead of serializing it as an object.
            /// </summary>
            protected override void Serialize(Stream stream, object obj) { var b = (byte[])obj; stream.Write(b, 0, b.Length); }
        }
    }
}
