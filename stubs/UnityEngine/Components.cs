// Stand-in for the Unity engine (UnityEngine), not Unity's code: components that hold state (no
// renderer, no audio output), textures as pixel arrays, UI and pointer event types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class Sprite : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	/// <summary>Alive for duration seconds after Play.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		float playedAt = float.NegativeInfinity;
		public void Play() => playedAt = Time.time;
		public bool IsAlive(bool withChildren) => Time.time - playedAt < duration;
	}

	/// <summary>Moved by its velocity each frame; nothing else of physics.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	/// <summary>A circle in x and y around its transform's position, scaled by the transform's x scale.</summary>
	public class Collider : Behaviour
	{
		public bool isTrigger;
		/// <summary>
		/// Here the base class is added and sized directly. Unity's Collider is abstract and has no
		/// radius, which belongs to shapes such as SphereCollider.
		/// </summary>
		public float radius = 0.5f;
	}

	public class Renderer : Component
	{
		/// <summary>Nothing renders here: whether a camera sees it is set by the scene.</summary>
		public bool isVisible;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer { }

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text;
	}

	public class Animator : Behaviour { }

	public class Camera : Behaviour { }

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum FilterMode { Point, Bilinear, Trilinear }

	/// <summary>Pixels bottom-up, row by row; reads outside are clamped to the edge, writes outside are dropped.</summary>
	public class Texture2D : Object
	{
		Color[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public TextureFormat format { get; }
		public FilterMode filterMode = FilterMode.Bilinear;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Resize(width, height);
		}

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			return true;
		}

		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		public Color GetPixel(int x, int y) => pixels[Math.Clamp(x, 0, width - 1) + Math.Clamp(y, 0, height - 1) * width];

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[x + y * width] = color;
		}

		public void Apply(bool updateMipmaps = true) { }

		/// <summary>From the active render texture, else from what the screen shows (black when nothing).</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			Texture2D from = Graphics.Target;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, from == null ? Color.black : from.GetPixel((int)source.x + x, (int)source.y + y));
		}
	}

	public class RenderTexture : Object
	{
		internal readonly Texture2D texture;
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth) { texture = new Texture2D(width, height); }
	}

	public static class GL
	{
		internal static float left, right = 1, bottom, top = 1;

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			GL.left = left; GL.right = right; GL.bottom = bottom; GL.top = top;
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			Texture2D target = Graphics.Target;
			if (clearColor && target != null) target.SetPixels(Array.ConvertAll(new Color[target.width * target.height], c => backgroundColor));
		}
	}

	public static class Graphics
	{
		internal static Texture2D Target => RenderTexture.active != null ? RenderTexture.active.texture : Engine.ScreenImage;

		public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

		/// <summary>Copies the texture, scaled (nearest pixel), over the area the rect covers under GL's pixel matrix.</summary>
		public static void DrawTexture(Rect screenRect, Texture2D texture)
		{
			Texture2D target = Target;
			if (target == null) return;
			float sx = target.width / (GL.right - GL.left), sy = target.height / (GL.top - GL.bottom);
			int xa = (int)Math.Round((screenRect.x - GL.left) * sx), xb = (int)Math.Round((screenRect.x + screenRect.width - GL.left) * sx);
			int ya = (int)Math.Round((screenRect.y - GL.bottom) * sy), yb = (int)Math.Round((screenRect.y + screenRect.height - GL.bottom) * sy);
			int x0 = Math.Min(xa, xb), w = Math.Abs(xb - xa), y0 = Math.Min(ya, yb), h = Math.Abs(yb - ya);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					target.SetPixel(x0 + x, y0 + y, texture.GetPixel(x * texture.width / w, y * texture.height / h));
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Slider : MonoBehaviour
	{
		/// <summary>
		/// Any value is kept here, while Unity's Slider clamps value to its minValue and maxValue,
		/// 0 to 1 by default.
		/// </summary>
		public float value;
	}

	public class InputField : MonoBehaviour
	{
		public string text;
	}

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	public class Button : MonoBehaviour
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();
			public void AddListener(Action call) => listeners.Add(call);

			public void Invoke()
			{
				foreach (Action call in listeners.ToArray()) call();
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public int pointerId;
		public Camera pressEventCamera { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
