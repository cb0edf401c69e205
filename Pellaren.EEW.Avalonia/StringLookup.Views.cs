// Hidden strings and constants read by the views: decoded by nothing; each returns the empty value.
#pragma warning disable CS0649
static partial class StringLookup {
	public readonly struct Scope;

	/// <summary>
	/// Every parameter is ignored, and a null chunk is accepted.
	/// </summary>
	public static string Decrypt(byte[]? chunk, int offset, int length, int seed, int key) => "";

	public static class EncryptedData<TScope> {
		public static float ReadSingle(byte[]? chunk, int offset, int seed, int key) => 0;
		public static double ReadDouble(byte[]? chunk, int offset, int seed, int key) => 0;
		public static string ReadString(byte[]? chunk, int offset, int length, int seed, int key) => "";
	}
}

static partial class ChunkGroupA {
	public static readonly byte[]? GroupAChunk2, GroupAChunk3;
}

static partial class ChunkGroupD {
	public static readonly byte[]? GroupDChunk6, GroupDChunk7;
}

static partial class ResourceValues {
	/// <summary>
	/// Never assigned, so each field reads 0.
	/// </summary>
	public static readonly int TableValue680, TableValue776, TableValue804, TableValue808, TableValue812, TableValue816, TableValue860;
}

static class __Strings {
	/// <summary>
	/// Resource_8 is never assigned and reads 0.
	/// </summary>
	public static readonly string Resource_3 = "", Resource_4 = "", Resource_5 = "", Resource_6 = "", Resource_7 = "";
	public static readonly double Resource_8;
}

static class Lookups {
	public static class Numbers {
		/// <summary>
		/// Both methods ignore value and key and return 0.
		/// </summary>
		public static int Resolve(int value, int key) => 0;
		public static int Mix(int value, int key) => 0;
	}
}
