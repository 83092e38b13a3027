/*
 * Holds a fixed byte array, an index table and an integer key, and Data returns bytes rebuilt from
 * all three, or null when IsPopulated is false.
 */
namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle
    {
        public GooglePlayTangle ()
        {
        }
        public static byte[] Data () {
            if (IsPopulated == false)
                return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
        private static byte[] data = System.Convert.FromBase64String("PLACEHOLDERDATA=");
        private static int[] order = new int[] { 5,7,9,6,4,13,7,7,12,10,13,11,12,13,14 };
        private static int key = 221;

        /// <summary>
        /// Initialized to true, so Data takes the null branch only if this value changes.
        /// </summary>
        public static readonly bool IsPopulated = true;
    }
}
