/*
 * Holds integers read from the shared byte array DataBlob.Blob during static initialisation. App
 * code XORs AudioUsageMask with a constant to get the audio usage.
 */
#pragma warning disable CA1050 // Declare types in namespaces

class ValueTable
{
	/// <summary>
	/// Offsets step by four from 228 to 272, twelve values in all, so Blob must already hold those
	/// bytes when the class initialises.
	/// </summary>
	public static int BlobInt1 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 228, 952355192, -706455405);
	public static int BlobInt2 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 232, -2134182277, -785597781);
	public static int AudioUsageMask = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 236, 1271793448, -1625554121);
	public static int BlobInt4 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 240, 472622981, 1402330553);
	public static int BlobInt5 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 244, 1373232421, -345911222);
	public static int BlobInt6 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 248, 1076637141, 291445697);
	public static int BlobInt7 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 252, 926272791, 957917143);
	public static int StreamState = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 256, 2140395245, -350729389);
	public static int SpeakStartState = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 260, 550490838, -2051357904);
	public static int BlobInt10 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 264, -941876289, 1053252589);
	public static int BlobInt11 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 268, -131935035, -2054969305);
	public static int BlobInt12 = Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 272, -1192025619, 1043079300);
}

internal class DataBlob
{
	/// <summary>
	/// Has no initialiser, so it stays null until assigned. All decoding reads it by offset: App
	/// code uses offsets up to 224, and this table uses 228 onward.
	/// </summary>
	public static byte[] Blob;
}
