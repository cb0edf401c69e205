/*
 * Runs TileLocator against a local HttpListener that answers every request with a 1×1 PNG. It
 * checks which tiles are downloaded and that valid cached files are reused. It also checks that an
 * unreadable cached file is deleted and then fetched by a second locator on the same folder.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using App.Views;
using MapTiles;
using SkiaSharp;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

public class MapTests {
	[Fact]
	public void Tile_cache_downloads_the_requested_range_reuses_cached_files_and_deletes_a_bad_image() {
		using var bitmap = new SKBitmap(1, 1);
		var png = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
		// Binding to port 0 picks a free port, which is released again so HttpListener can use it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using var server = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
		server.Start();
		var served = new ConcurrentQueue<string>();
		// The loop ends with an exception when the server stops; ContinueWith reads it so the
		// failure is not left unobserved.
		_ = Task.Run(async () => {
			while (server.IsListening) {
				var context = await server.GetContextAsync();
				served.Enqueue(context.Request.Url!.AbsolutePath);
				await context.Response.OutputStream.WriteAsync(png);
				context.Response.Close();
			}
		}).ContinueWith(t => t.Exception);
		var root = Directory.CreateTempSubdirectory().FullName;
		// Served paths follow the same z/x/y order as CachedFile, as the asserted paths below
		// show.
		var template = $"http://127.0.0.1:{port}/{{2}}/{{0}}/{{1}}.png";
		string CachedFile(int x, int y, int z) => Path.Combine(root, "map", $"{z}", $"{x}", $"{y}");
		foreach (var x in new[] { 0, 1 }) Directory.CreateDirectory(Path.GetDirectoryName(CachedFile(x, 0, 1))!);
		File.WriteAllBytes(CachedFile(0, 0, 1), png);
		File.WriteAllText(CachedFile(1, 1, 1), "not an image");

		var updates = new SemaphoreSlim(0);
		using var tiles = new TileLocator(root, "map", template);
		tiles.SetUpdateCallback(() => updates.Release());
		tiles.Request(new(0, 0, 0), new(0, 0, 0));
		tiles.Request(new(0, 0, 1), new(1, 1, 1));
		tiles.Request(new(0, 0, 1), new(1, 1, 1));
		for (int i = 0; i < 4; i++) Assert.True(updates.Wait(5000));
		Assert.True(SpinWait.SpinUntil(() => !File.Exists(CachedFile(1, 1, 1)), 5000));

		// Order() sorts the paths, since downloads run concurrently. The duplicate request and the
		// tile with a valid cache file add no download, and the unreadable file is deleted rather
		// than fetched, leaving three.
		Assert.Equal(["/0/0/0.png", "/1/0/1.png", "/1/1/0.png"], served.Order());
		Assert.True(File.Exists(CachedFile(1, 0, 1)));
		Assert.Equal(5, tiles.GetTiles().Count);
		// With the fallback flag off the deleted tile is missing; with it on, the zoom-0 tile is
		// returned instead.
		Assert.Null(tiles.Find(new(1, 1, 1), false));
		Assert.Equal(new TileIndex(0, 0, 0), tiles.Find(new(1, 1, 1), true)!.GetIndex());

		// The next run reads the cached tiles and downloads only the deleted one.
		using var again = new TileLocator(root, "map", template);
		again.SetUpdateCallback(() => updates.Release());
		again.Request(new(0, 0, 1), new(1, 1, 1));
		for (int i = 0; i < 4; i++) Assert.True(updates.Wait(5000));
		Assert.Equal("/1/1/1.png", served.Last());
		// Four in total: the second locator reused the three cached zoom-1 tiles and fetched only
		// the deleted one.
		Assert.Equal(4, served.Count);
		server.Stop();
	}
}
