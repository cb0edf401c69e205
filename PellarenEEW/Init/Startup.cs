namespace Init
{
	static class Startup
	{
		// Would fill DataBlob.Blob; the hidden data is not loaded here, so the blob stays null.
		public static void Run()
		{
		}
	}
}
