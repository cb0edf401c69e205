using System.Net.Http;

namespace MapTiles;

/// <summary>A tile of the web-map grid: column, row and zoom level.</summary>
internal readonly record struct TileIndex(int Column, int Row, int Zoom) {
	public int GetX() => Column;
	public int GetY() => Row;
	public int GetZ() => Zoom;
}

/// <summary>A tile's content: loaded from its cache file, which is first downloaded when missing.</summary>
internal abstract class MapTile(TileIndex index) : IDisposable {
	static readonly HttpClient s_http = new();

	public TileIndex GetIndex() => index;
	protected abstract Uri GetSourceUri();
	/// <summary>Reads the content from the downloaded or cached file.</summary>
	protected abstract Task DownloadAsync(FileInfo tempFile, CancellationToken cancellationToken);
	protected virtual void Dispose(bool disposing) { }
	public void Dispose() => Dispose(true);

	internal async Task LoadAsync(string path, CancellationToken cancellationToken) {
		var file = new FileInfo(path);
		if (!file.Exists) {
			file.Directory?.Create();
			var bytes = await s_http.GetByteArrayAsync(GetSourceUri(), cancellationToken).ConfigureAwait(false);
			await File.WriteAllBytesAsync(path, bytes, cancellationToken).ConfigureAwait(false);
		}
		await DownloadAsync(file, cancellationToken).ConfigureAwait(false);
	}
}

/// <summary>The tiles of one layer, loaded on request and kept; the update callback runs when one is ready.</summary>
internal abstract class TileCache<T> : IDisposable where T : MapTile {
	public sealed class Entry(TileIndex index) {
		internal T? Content;
		public T? GetContent() => Content;
		public TileIndex GetIndex() => index;
	}

	readonly Dictionary<TileIndex, Entry> _entries = [];
	readonly List<Entry> _tiles = [];
	readonly CancellationTokenSource _cts = new();
	Action? _update;

	protected abstract T CreateTile(TileIndex tile);
	protected abstract string ComposeTilePath(TileIndex tile);

	public void SetUpdateCallback(Action update) => _update = update;

	/// <summary>The requested tiles; lock it while reading.</summary>
	public List<Entry> GetTiles() => _tiles;

	/// <summary>Starts loading each tile of the range (same zoom) not requested before.</summary>
	public void Request(TileIndex from, TileIndex to) {
		lock (_tiles) {
			for (int y = from.GetY(); y <= to.GetY(); y++) {
				for (int x = from.GetX(); x <= to.GetX(); x++) {
					var index = new TileIndex(x, y, from.GetZ());
					if (_entries.ContainsKey(index)) continue;
					var entry = new Entry(index);
					_entries.Add(index, entry);
					_tiles.Add(entry);
					_ = LoadAsync(entry);
				}
			}
		}
	}

	async Task LoadAsync(Entry entry) {
		T? tile = null;
		try {
			tile = CreateTile(entry.GetIndex());
			await tile.LoadAsync(ComposeTilePath(entry.GetIndex()), _cts.Token).ConfigureAwait(false);
		}
		catch (Exception e) {
			// A tile that fails stays empty; its coarser ancestors are drawn instead.
			System.Diagnostics.Trace.TraceWarning("Tile {0}: {1}", entry.GetIndex(), e.Message);
			tile?.Dispose();
			return;
		}
		lock (_tiles) entry.Content = tile;
		_update?.Invoke();
	}

	/// <summary>The loaded tile at the index or, when <paramref name="orAncestor"/>, the nearest loaded coarser tile holding it.</summary>
	public Entry? Find(TileIndex index, bool orAncestor) {
		for (var i = index; ; i = new(i.GetX() >> 1, i.GetY() >> 1, i.GetZ() - 1)) {
			if (_entries.TryGetValue(i, out var entry) && entry.Content != null) return entry;
			if (!orAncestor || i.GetZ() <= 0) return null;
		}
	}

	public void Dispose() {
		_cts.Cancel();
		lock (_tiles) foreach (var entry in _tiles) entry.Content?.Dispose();
	}
}
