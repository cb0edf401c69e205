// Hidden strings and constants: these accessors decode nothing and return the empty value
// of their type; chunk fields stay null and ResourceValues fields stay unassigned. Partial, so each
// caller's accessors can be declared once beside these.
#pragma warning disable CS0649
static partial class StringLookup {
	public readonly struct DefaultKey;

	public static partial class Decoder<TKey> {
		public static string GetString(byte[]? chunk, int offset, int length, int seed, int key) => "";
		public static int GetInt32(byte[]? chunk, int offset, int seed, int key) => 0;
		public static float GetSingle(byte[]? chunk, int offset, int seed, int key) => 0;
	}

	public static partial class ConstTable {
		public static int Decrypt(int value, int key) => 0;
	}
}

static partial class ChunkGroupA {
	public static readonly byte[]? GroupAChunk4;
}

static partial class ResourceValues {
	public static readonly int TableValue620, TableValue624, TableValue736, TableValue784, TableValue800, TableValue896;
}
