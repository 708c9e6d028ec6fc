// Stand-in for Unity IAP's UnityEngine.Purchasing.Security: the Obfuscator that the project's own Tangle classes
// call (here it returns the data unchanged, as a new array; nothing is decoded) and the receipt type named in a
// signature.
namespace UnityEngine.Purchasing.Security
{
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            return data == null ? null : (byte[])data.Clone();
        }
    }

    public class GooglePlayReceipt
    {
    }
}
