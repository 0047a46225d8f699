// Stand-in for CodeStage Anti-Cheat's obscured types: plain values; the crypto keys are only remembered.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        public static int CryptoKey { get; private set; }

        /// <summary>
        /// Kept plain here; the real ObscuredInt keeps it encrypted with the crypto key, unused in
        /// this stub.
        /// </summary>
        readonly int value;

        ObscuredInt(int value) { this.value = value; }

        public static void SetNewCryptoKey(int newKey) { CryptoKey = newKey; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }

        public override string ToString() { return value.ToString(); }
    }

    /// <summary>
    /// Holds no value here; the real ObscuredFloat wraps a float, with conversions both ways.
    /// </summary>
    public struct ObscuredFloat
    {
        public static int CryptoKey { get; private set; }

        public static void SetNewCryptoKey(int newKey) { CryptoKey = newKey; }
    }

    /// <summary>
    /// Likewise holds no string here, unlike the real type, which wraps an encrypted string.
    /// </summary>
    public struct ObscuredString
    {
        public static string CryptoKey { get; private set; }

        public static void SetNewCryptoKey(string newKey) { CryptoKey = newKey; }
    }
}
