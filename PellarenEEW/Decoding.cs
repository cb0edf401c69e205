namespace Decoding
{
	// Accessors of the hidden strings and numbers: nothing is decoded, each gives its type's empty value.
	static class Decoder<TScope>
	{
		public static string DecodeString(byte[] blob, int offset, int length, int key1, int key2)
		{
			return "";
		}

		public static int DecodeInt(byte[] blob, int offset, int key1, int key2)
		{
			return 0;
		}
	}

	sealed class DefaultScope
	{
	}
}
