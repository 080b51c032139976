/*
 * Checks the console's credential encryption. Text must decrypt back to the original both without
 * a passphrase and with one. The keyed form of the same input must differ from call to call, and
 * empty or non-base64 input must give null instead of an exception.
 */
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
        public void KeyedEncryptionOfTheSameTextDiffersEachTimeAndRoundTrips()
        {
            var first = Crypto.EncryptAndEncode("secret-key/with+chars", "passphrase");
            var second = Crypto.EncryptAndEncode("secret-key/with+chars", "passphrase");
            // Both differing results still decrypt with the same passphrase, so what varies per
            // call needs no extra input to decrypt.
            Assert.NotEqual(first, second);
            Assert.Equal("secret-key/with+chars", Crypto.DecodeAndDecrypt(first, "passphrase"));
            Assert.Equal("secret-key/with+chars", Crypto.DecodeAndDecrypt(second, "passphrase"));
        }

        [Fact]
        public void EmptyAndGarbledInputsGiveNull()
        {
            Assert.Null(Crypto.EncryptAndEncode(""));
            Assert.Null(Crypto.DecodeAndDecrypt("not base64!"));
        }
    }
}
