/*
 * Tests SydavanOutputCacheProvider against the shared StateServer. They cover adding, reading,
 * replacing and removing entries, refusing entries whose expiry has already passed, expiry at a
 * UTC time, and Initialize rejecting an incomplete configuration. Each provider gets its own
 * GUID-based namespace, so tests never see each other's entries.
 */
using System;
using System.Collections.Specialized;
using Sydavan.Tests;
using Xunit;

namespace Sydavan.Web.Tests
{
    public class OutputCacheTests
    {
        private static SydavanOutputCacheProvider NewProvider(string timeoutMs)
        {
            GridServer.EnsureStarted();
            var provider = new SydavanOutputCacheProvider();
            provider.Initialize("oc", new NameValueCollection
            {
                { "namespace", "oc-" + Guid.NewGuid().ToString("N") },
                { "throwOnError", "true" },
                { "sydavanAccessTimeoutMilliseconds", timeoutMs },
            });
            return provider;
        }

        /// <summary>
        /// The theory runs the same sequence twice, once with access timeout "0" and once with
        /// "5000", so both settings must behave alike.
        /// </summary>
        [Theory]
        [InlineData("0")]
        [InlineData("5000")]
        public void EntriesAreAddedReadReplacedAndRemoved(string timeoutMs)
        {
            var oc = NewProvider(timeoutMs);
            DateTime expiry = DateTime.UtcNow.AddMinutes(5);

            Assert.Null(oc.Get("/page"));
            Assert.Equal("v1", oc.Add("/page", "v1", expiry));
            // Add does not overwrite: a second Add on an existing key returns the stored "v1", and
            // the stored value stays "v1".
            Assert.Equal("v1", oc.Add("/page", "v2", expiry));
            Assert.Equal("v1", oc.Get("/page"));

            oc.Set("/page", "v3", expiry);
            Assert.Equal("v3", oc.Get("/page"));

            oc.Remove("/page");
            Assert.Null(oc.Get("/page"));
        }

        [Fact]
        public void EntriesAlreadyPastTheirExpiryAreNotStored()
        {
            var oc = NewProvider("0");
            // Add with an expiry five seconds in the past returns null. Set with an expiry equal
            // to the current time also leaves nothing to read.
            Assert.Null(oc.Add("/old", "v", DateTime.UtcNow.AddSeconds(-5)));
            oc.Set("/old", "v", DateTime.UtcNow);
            Assert.Null(oc.Get("/old"));
        }

        [Fact]
        public void EntriesExpireAtTheirUtcExpiry()
        {
            var oc = NewProvider("0");
            oc.Set("/short", "v", DateTime.UtcNow.AddSeconds(2));
            Assert.Equal("v", oc.Get("/short"));
            // Sleeps three seconds, one second past the two-second expiry, before expecting a
            // miss.
            System.Threading.Thread.Sleep(3000);
            Assert.Null(oc.Get("/short"));
        }

        [Fact]
        public void MissingRequiredAttributesAreRefused()
        {
            var provider = new SydavanOutputCacheProvider();
            // Unlike NewProvider, this configuration leaves out throwOnError, and Initialize must
            // then throw ProviderException.
            Assert.Throws<System.Configuration.Provider.ProviderException>(() =>
                provider.Initialize("oc", new NameValueCollection { { "namespace", "x" }, { "sydavanAccessTimeoutMilliseconds", "0" } }));
        }
    }
}
