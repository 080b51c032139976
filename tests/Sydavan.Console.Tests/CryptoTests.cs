using Sydavan.Console;
using Xunit;

namespace Sydavan.Console.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void StoredCredentialRoundTrips()
        {
            var encoded = Crypto.EncryptAndEncode("secret-key/with+chars");
            Assert.NotNull(encoded);
            Assert.NotEqual("secret-key/with+chars", encoded);
            Assert.Equal("secret-key/with+chars", Crypto.DecodeAndDecrypt(encoded));
        }

        [Fact]
        public void EmptyAndGarbledInputsGiveNull()
        {
            Assert.Null(Crypto.EncryptAndEncode(""));
            Assert.Null(Crypto.DecodeAndDecrypt("not base64!"));
        }
    }
}
