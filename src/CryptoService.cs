/*
 * Wraps RSA and AES operations behind a string interface that COM clients can call, since the
 * class interface is generated as AutoDual. Keys and RSA input arrive as hex and pass through
 * HexToBytes; RSA output and key check values leave as lowercase hex via BytesToHex. AES
 * encryption takes text and returns Base64, and AES decryption reverses that. Each public method
 * returns false and fills ErrorMessage only for a CryptographicException; other exceptions reach
 * the caller.
 */
namespace MELMEREN {
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class CryptoService : ICryptoService {
        /// <summary>
        /// Parses two hex digits per byte, for example "0aff" gives {0x0a, 0xff}. An odd-length
        /// string makes the final Substring call throw instead of dropping the last digit.
        /// </summary>
        private byte[] HexToBytes(string hex) {
            var hexLength = hex.Length;
            var bytes = new byte[hexLength / 2];
            for ( var x = 0; x < hexLength; x += 2 ) {
                bytes[x / 2] = Convert.ToByte(hex.Substring(x, 2), 16);
            }
            return bytes;
        }
        /// <summary>
        /// Writes two lowercase digits per byte, so {0x0a, 0xff} gives "0aff"; null gives an empty
        /// string so failed operations report "".
        /// </summary>
        private string BytesToHex(byte[] bytes) {
            if ( bytes == null ) {
                return "";
            }
            var sb = new StringBuilder(bytes.Length * 2);
            foreach ( byte t in bytes ) {
                sb.AppendFormat("{0:x2}", t);
            }
            return sb.ToString();
        }
        /**
     * Encrypt data with RSA
     * @param DataToEncrypt - HEX string of the data to encypt
     * @param PKModulus - HEX string of modulus
     * @param PKExponent - HEX string of exponent
     * @param EncryptedData - HEX string of the results
     * @param ErrorMessage - error message when encryption fails
     * @return true when encryption succeeded
     * */
        public bool RSAEncrypt(string DataToEncrypt, string PKModulus, string PKExponent, out string EncryptedData, out string ErrorMessage) {
            ErrorMessage = string.Empty;
            bool success;
            // Hex parsing happens before the try, so malformed hex throws to the caller rather
            // than returning false.
            byte[] data = this.HexToBytes(DataToEncrypt);
            byte[] encryptedDataBytes = null;
            try {
                using ( var RSALib = new RSACryptoServiceProvider() ) {
                    var RSAKeyInfo = new RSAParameters();
                    // Import the public key info
                    RSAKeyInfo.Modulus = this.HexToBytes(PKModulus);
                    RSAKeyInfo.Exponent = this.HexToBytes(PKExponent);
                    RSALib.ImportParameters(RSAKeyInfo);
                    // The true argument selects OAEP padding; input too long for the modulus
                    // raises a CryptographicException that is caught below.
                    encryptedDataBytes = RSALib.Encrypt(data, true);
                }
                success = true;
            }
            catch ( CryptographicException e ) {
                ErrorMessage = e.Message;
                success = false;
            }

            // On failure encryptedDataBytes is still null, so EncryptedData becomes an empty
            // string.
            EncryptedData = this.BytesToHex(encryptedDataBytes);
            return success;
        }
        /// <summary>
        /// Encrypts one all-zero 16-byte block under the key with a zero IV and returns it as 32
        /// hex characters, a key check value.
        /// </summary>
        public bool KCV(string Key, out string EncryptedData, out string ErrorMessage) {
            ErrorMessage = string.Empty;
            bool success;
            var data = new byte[16];
            byte[] keyBytes = this.HexToBytes(Key);
            var IV = new byte[16];
            byte[] encryptedDataBytes = null;
            try {
                using ( var AESLib = Aes.Create() ) {
                    // A key that is not 16, 24 or 32 bytes is rejected here with a
                    // CryptographicException, which the catch turns into false.
                    AESLib.Key = keyBytes;
                    AESLib.IV = IV;
                    // No padding is needed because the input is exactly one AES block; padding
                    // would add a second block.
                    AESLib.Padding = PaddingMode.None;
                    // Encryption
                    ICryptoTransform encryptor = AESLib.CreateEncryptor(AESLib.Key, AESLib.IV);
                    using ( var msEncrypt = new MemoryStream() ) {
                        using ( var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write) ) {
                            csEncrypt.Write(data, 0, data.Length);
                            csEncrypt.FlushFinalBlock();
                            encryptedDataBytes = msEncrypt.ToArray();
                            success = true;
                        }
                    }
                }
            }
            catch ( CryptographicException e ) {
                ErrorMessage = e.Message;
                success = false;
            }
            EncryptedData = this.BytesToHex(encryptedDataBytes);

            return success;
        }
        public bool AESEncrypt(string DataToEncrypt, string Key, out string EncryptedData, out string ErrorMessage) {
            ErrorMessage = string.Empty;
            bool success;
            byte[] keyBytes = this.HexToBytes(Key);
            // A fixed zero IV means equal plaintexts under the same key give equal ciphertexts,
            // and AESDecrypt relies on this same IV.
            var IV = new byte[16];
            EncryptedData = string.Empty;
            try {
                using ( var AESLib = Aes.Create() ) {
                    AESLib.Key = keyBytes;
                    AESLib.IV = IV;
                    // Encryption
                    ICryptoTransform encryptor = AESLib.CreateEncryptor(AESLib.Key, AESLib.IV);
                    using ( var msEncrypt = new MemoryStream() ) {
                        using ( var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write) ) {
                            // Disposing the writer flushes the text and closes the CryptoStream,
                            // which writes the final padded block before ToArray reads the buffer.
                            using ( var swEncrypt = new StreamWriter(csEncrypt) ) {
                                swEncrypt.Write(DataToEncrypt);
                            }
                            // ToArray still works after the MemoryStream has been closed by the
                            // inner disposals.
                            byte[] encryptedDataBytes = msEncrypt.ToArray();
                            EncryptedData = Convert.ToBase64String(encryptedDataBytes);
                            success = true;
                        }
                    }
                }
            }
            catch ( CryptographicException e ) {
                ErrorMessage = e.Message;
                success = false;
            }
            return success;
        }
        public bool AESDecrypt(string DataToDecrypt, string Key, out string DecryptedData, out string ErrorMessage) {
            ErrorMessage = string.Empty;
            bool success;
            // Base64 decoding runs outside the try, so invalid Base64 throws a FormatException to
            // the caller.
            byte[] DataToDecryptBytes = Convert.FromBase64String(DataToDecrypt);
            byte[] keyBytes = this.HexToBytes(Key);
            var IV = new byte[16];
            DecryptedData = string.Empty;
            try {
                using ( var AESLib = Aes.Create() ) {
                    AESLib.Key = keyBytes;
                    AESLib.IV = IV;
                    // Decryption
                    ICryptoTransform decryptor = AESLib.CreateDecryptor(AESLib.Key, AESLib.IV);
                    using ( var msDecrypt = new MemoryStream(DataToDecryptBytes) ) {
                        using ( var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read) ) {
                            using ( var srDecrypt = new StreamReader(csDecrypt) ) {
                                // A wrong key or corrupted data usually fails the padding check
                                // while reading, which is caught as a CryptographicException.
                                DecryptedData = srDecrypt.ReadToEnd();
                                success = true;
                            }
                        }
                    }
                }
            }
            catch ( CryptographicException e ) {
                ErrorMessage = e.Message;
                success = false;
            }
            return success;
        }
    }
}
