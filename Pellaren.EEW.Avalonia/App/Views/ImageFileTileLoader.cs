/*
 * Map tile that decodes an already-downloaded temp file into a Skia bitmap and image on a worker
 * thread, keeping both until disposal.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

namespace App.Views {
	class ImageFileTileLoader(
		MapTiles.TileIndex source,
		Uri uri
	) : MapTiles.MapTile(source) {
		SKBitmap bitmap;
		public SKImage Image { get; private set; }
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (disposing) {
				if (bitmap != null) bitmap.Dispose();
				if (Image != null) Image.Dispose();
			}
		}
		protected override Uri GetSourceUri() => uri;
		protected override async Task DownloadAsync(FileInfo tempFile, CancellationToken cancellationToken) {
			// Decoding runs on the thread pool; ConfigureAwait(true) resumes on the original
			// context before the fields are set.
			var r = await Task.Run<(SKBitmap bitmap, SKImage image)>(() => {
				var bitmap = SKBitmap.Decode(tempFile.FullName);
				if (bitmap == null) return (null, null);
				var image = SKImage.FromBitmap(bitmap);
				return (bitmap, image);
			}, cancellationToken).ConfigureAwait(true);
			bitmap = r.bitmap;
			Image = r.image;
			// A failed decode leaves both fields null, so the temp file is deleted and a
			// FormatException is thrown.
			if (bitmap == null) {
				#pragma warning disable CA1416 // This call site is reachable on all platforms
				tempFile.Delete();
				#pragma warning restore CA1416
				throw new FormatException("Invalid image");
			}
		}
	}
}
