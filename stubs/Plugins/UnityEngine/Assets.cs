// Stand-in for the Unity engine (UnityEngine.Texture2D, Sprite, AudioClip, AudioSource, AudioLowPassFilter,
// AudioListener): no decoding and no sound; a texture or sprite only remembers where it came from (source).
namespace UnityEngine
{
	public class Texture2D : Object
	{
		// Host-facing: the URL or placeholder name the texture came from.
		public string source { get; }

		// Not decoded: no size.
		public int width { get; }
		public int height { get; }

		public Texture2D(string source)
		{
			this.source = source;
		}
	}

	public class Sprite : Object
	{
		// Host-facing: the URL or placeholder name the sprite came from.
		public string source { get; }

		public Sprite(string source)
		{
			this.source = source;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite(texture.source);
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public float time { get; set; }

		public void Play()
		{
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
