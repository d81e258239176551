// Stand-in for Unity's built-in components and assets. They hold their values; nothing is drawn
// or played. Art, fonts and sound are blank placeholders made by Engine.Blank.
namespace UnityEngine
{
	public sealed class Sprite : Object { internal Sprite() { } }
	public sealed class AudioClip : Object { internal AudioClip() { } }
	public sealed class Font : Object { internal Font() { } }
	public sealed class Material : Object { internal Material() { } }

	public sealed class Camera : Behaviour
	{
		public float aspect { get; set; }
		public static Camera main { get { return Engine.MainCamera(); } }
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; }
		public LightType type { get; set; }
		public float intensity { get; set; }
		public float range { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		internal bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		/// <summary>
		/// Play and Pause only set or clear the playing flag in this stub; no sound starts or
		/// stops, unlike Unity, where they start and pause the source's audio.
		/// </summary>
		public void Play() { playing = true; }
		public void Pause() { playing = false; }
		/// <summary>
		/// This stub ignores the clip and the volume and does nothing, unlike Unity, where
		/// PlayOneShot plays the clip once at the source's volume scaled by volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Renderer : Component { }
	public sealed class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public Sprite sprite { get; set; }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class GUIElement : Behaviour { }
	/// <summary>A text on the screen; its transform's x and y are viewport coordinates (0..1).</summary>
	public sealed class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public Font font { get; set; }
		public FontStyle fontStyle { get; set; }
		public Material material { get; set; }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public Vector2 pixelOffset { get; set; }
		public bool richText { get; set; } = true;
		public float lineSpacing { get; set; } = 1f;
		public float tabSize { get; set; } = 4f;
		public int fontSize { get; set; }
	}

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public bool fixedAngle { get; set; }
		public bool isKinematic { get; set; }
		public float gravityScale { get; set; } = 1f;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}
	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
		public Vector2 center { get; set; }
	}
	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		public Vector2 center { get; set; }
	}
}
