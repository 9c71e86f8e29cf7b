// Stand-in for the engine's web requests (WWW, AssetBundle, Caching): reads a local web root, never the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// http(s)://HOST/PATH reads the file webRoot/HOST/PATH; any other address or a missing file
	/// fails as an unreachable host does. Done once a frame has passed since creation.
	/// </summary>
	public class WWW : IDisposable
	{
		public static string webRoot = Path.Combine(AppContext.BaseDirectory, "www");

		int startFrame;
		byte[] data;
		string failure;
		AssetBundle bundle;

		public WWW(string url)
		{
			startFrame = Engine.frameCount;
			string file = Locate(url);
			if (file != null && File.Exists(file)) data = File.ReadAllBytes(file);
			else failure = "Cannot resolve destination host";
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return Engine.frameCount > startFrame; } }

		public float progress { get { return isDone ? 1f : 0f; } }

		public string error { get { return isDone ? failure : null; } }

		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>The downloaded bundle (a JSON object, asset name to text), or null if the bytes are not one.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && data != null) bundle = AssetBundle.FromJson(text);
				return bundle;
			}
		}

		public void Dispose() { }

		static string Locate(string url)
		{
			Uri uri;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return null;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return null;
			string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
			return path.Length == 0 ? null : Path.Combine(webRoot, uri.Host, path);
		}
	}

	public class AssetBundle
	{
		Dictionary<string, string> assets = new Dictionary<string, string>();

		internal static AssetBundle FromJson(string json)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					if (document.RootElement.ValueKind != JsonValueKind.Object) return null;
					AssetBundle bundle = new AssetBundle();
					foreach (JsonProperty asset in document.RootElement.EnumerateObject())
					{
						bundle.assets[asset.Name] = asset.Value.ValueKind == JsonValueKind.String ? asset.Value.GetString() : asset.Value.GetRawText();
					}
					return bundle;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>TextAsset: the named asset's text (null if absent); Sprite: a blank sprite; else null.</summary>
		public T LoadAsset<T>(string name) where T : class
		{
			string text;
			if (typeof(T) == typeof(TextAsset)) return name != null && assets.TryGetValue(name, out text) ? (T)(object)new TextAsset(text) : null;
			if (typeof(T) == typeof(Sprite)) return (T)(object)new Sprite();
			return null;
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}
}
