// Plays the COM caller's part: Example <rsa-encrypt|kcv|aes-encrypt|aes-decrypt> <inputs in the call's order>
namespace MELMEREN {
    using System;
    public static class Program {
        public static int Main(string[] Args) {
            ICryptoService service = new CryptoService();
            string result, error;
            bool success;
            // The first argument picks the operation, and an empty Args becomes "", which matches
            // no case. Each case's when guard also demands an exact argument count, so a known
            // verb with too many or too few inputs still falls through to the usage message.
            switch ( Args.Length > 0 ? Args[0] : "" ) {
                case "rsa-encrypt" when Args.Length == 4:
                    success = service.RSAEncrypt(Args[1], Args[2], Args[3], out result, out error);
                    break;
                case "kcv" when Args.Length == 2:
                    success = service.KCV(Args[1], out result, out error);
                    break;
                case "aes-encrypt" when Args.Length == 3:
                    success = service.AESEncrypt(Args[1], Args[2], out result, out error);
                    break;
                case "aes-decrypt" when Args.Length == 3:
                    success = service.AESDecrypt(Args[1], Args[2], out result, out error);
                    break;
                default:
                    Console.Error.WriteLine("usage: Example rsa-encrypt DATA MODULUS EXPONENT | kcv KEY | aes-encrypt TEXT KEY | aes-decrypt BASE64 KEY");
                    // Exit code 2 means bad usage, kept apart from 1, which means the operation
                    // itself failed.
                    return 2;
            }
            ( success ? Console.Out : Console.Error ).WriteLine(success ? result : error);
            return success ? 0 : 1;
        }
    }
}
