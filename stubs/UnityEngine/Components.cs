// Stand-in for the engine's UI, rendering and audio types (UnityEngine, .UI, .EventSystems): with no
// renderer they only hold their values. Texture2D.LoadImage reads a PNG's size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Material(Shader shader) { name = shader == null ? "Default" : shader.name; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader, whereas Unity returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture2D : Object
	{
		public int width;
		public int height;
		public FilterMode filterMode;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Takes a PNG's size from its header; false for anything that is not a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only the PNG header's size is read and no pixels are decoded. JPG data, which Unity
			// also accepts, gives false here.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
		public override string ToString() { return text; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip lastClip;
		public void PlayOneShot(AudioClip clip) { lastClip = clip; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class Canvas : Behaviour { }

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Behaviour
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		Vector3[] positions = new Vector3[0];

		public int positionCount
		{
			get { return positions.Length; }
			set { Array.Resize(ref positions, value); }
		}

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TextMesh : Behaviour
	{
		public string text = string.Empty;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor;
	}

	public class ParticleSystem : Behaviour
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Does nothing, whereas Unity advances the particle system by t seconds.
		/// </summary>
		public void Simulate(float t, bool withChildren, bool restart) { }
	}

	public class CircleCollider2D : Behaviour { }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material = new Material(null);
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		public void SetNativeSize()
		{
			if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
	}

	public class GridLayoutGroup : Behaviour
	{
		public RectOffset padding = new RectOffset();
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
		public int constraintCount = 2;
	}

	public class ScrollRect : Behaviour
	{
		public float verticalNormalizedPosition = 1f;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		/// <summary>Null unless the host makes one.</summary>
		public static EventSystem current;
		public bool pointerOverUI;
		public bool IsPointerOverGameObject() { return pointerOverUI; }
	}
}
