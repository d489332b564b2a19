/*
 * Declares the four string-based crypto operations, each returning success and reporting results
 * and errors through out parameters.
 */
namespace MELMEREN {
    /// <summary>
    /// CryptoService implements this contract.
    /// </summary>
    public interface ICryptoService {
        bool RSAEncrypt(string DataToEncrypt, string PKModulus, string PKExponent, out string EncryptedData, out string ErrorMessage);
        bool KCV(string Key, out string EncryptedData, out string ErrorMessage);
        bool AESEncrypt(string DataToEncrypt, string Key, out string EncryptedData, out string ErrorMessage);
        bool AESDecrypt(string DataToDecrypt, string Key, out string DecryptedData, out string ErrorMessage);
    }
}
