/*
 * Tests CryptoService through ICryptoService by checking each of the four operations. A success
 * must return true with an empty error and the expected output. A failure must return false with a
 * non-empty message. RSA is checked by a round trip through a freshly generated key pair rather
 * than by a fixed expected value.
 */
namespace MELMEREN {
    using System;
    using System.Security.Cryptography;
    using Xunit;
    public class CryptoServiceTests {
        /// <summary>
        /// Sixteen bytes, 00 through 0f, written as hex: an AES-128 key shared by the KCV and AES
        /// tests.
        /// </summary>
        private const string Key = "000102030405060708090a0b0c0d0e0f";
        private readonly ICryptoService Service = new CryptoService();
        [Fact]
        public void RSAEncryptGivesHexThatThePrivateKeyDecrypts() {
            using ( var rsa = RSA.Create(2048) ) {
                RSAParameters pub = rsa.ExportParameters(false);
                var data = new byte[] { 1, 2, 3, 0xfe, 0xff };
                // Convert.ToHexString gives uppercase, so the service must accept uppercase hex
                // input.
                Assert.True(this.Service.RSAEncrypt(Convert.ToHexString(data), Convert.ToHexString(pub.Modulus), Convert.ToHexString(pub.Exponent), out string encrypted, out string error));
                Assert.Equal("", error);
                // The returned ciphertext must be lowercase hex.
                Assert.Equal(encrypted.ToLowerInvariant(), encrypted);
                // Only the private half can decrypt, and the decryption uses OAEP with SHA-1, so
                // the service must pad the same way.
                Assert.Equal(data, rsa.Decrypt(Convert.FromHexString(encrypted), RSAEncryptionPadding.OaepSHA1));
            }
        }
        [Fact]
        public void KCVOfKnownKey() {
            Assert.True(this.Service.KCV(Key, out string kcv, out string error));
            Assert.Equal("", error);
            Assert.Equal("c6a13b37878f5b826f4f8162a1c8d879", kcv);
        }
        [Fact]
        public void AESEncryptOfKnownText() {
            Assert.True(this.Service.AESEncrypt("hello world", Key, out string encrypted, out string error));
            Assert.Equal("", error);
            // The 24-character Base64 value decodes to 16 bytes, one AES block, which holds the 11
            // bytes of "hello world".
            Assert.Equal("knb984TzhRj6bIMQ8ZFnjQ==", encrypted);
        }
        [Fact]
        public void AESDecryptOfKnownText() {
            Assert.True(this.Service.AESDecrypt("knb984TzhRj6bIMQ8ZFnjQ==", Key, out string decrypted, out string error));
            Assert.Equal("", error);
            Assert.Equal("hello world", decrypted);
        }
        [Fact]
        public void FailuresReturnFalseWithMessage() {
            string data, error;
            // "0001" decodes to only 2 bytes, which is not a valid AES key length.
            Assert.False(this.Service.KCV("0001", out data, out error));
            Assert.NotEmpty(error);
            Assert.False(this.Service.AESEncrypt("hello world", "0001", out data, out error));
            Assert.NotEmpty(error);
            // The same ciphertext under a different key must be reported as a failure.
            Assert.False(this.Service.AESDecrypt("knb984TzhRj6bIMQ8ZFnjQ==", "0f0e0d0c0b0a09080706050403020100", out data, out error));
            Assert.NotEmpty(error);
            using ( var rsa = RSA.Create(2048) ) {
                RSAParameters pub = rsa.ExportParameters(false);
                // 512 hex characters make 256 bytes, which exceeds the OAEP SHA-1 limit for a
                // 2048-bit key: 256 - 2*20 - 2 = 214 bytes.
                Assert.False(this.Service.RSAEncrypt(new string('a', 512), Convert.ToHexString(pub.Modulus), Convert.ToHexString(pub.Exponent), out data, out error));
                Assert.NotEmpty(error);
                Assert.Equal("", data);
            }
        }
    }
}
