// Stand-in for Unity IAP's receipt security (UnityEngine.Purchasing.Security), which is not available here:
// there is no decoder, so nothing decodes the obfuscated store key.
using System;

namespace UnityEngine.Purchasing.Security
{
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            throw new NotSupportedException("no decoder in this stand-in");
        }
    }
}
