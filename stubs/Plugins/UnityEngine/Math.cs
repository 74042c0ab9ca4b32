// Stand-in for the Unity engine (UnityEngine.Vector2, Vector3, Rect, Mathf, Random): plain value types; Random
// draws from a System.Random seeded by Random.seed, so equal seeds give equal sequences.
using System;

namespace UnityEngine
{
	// Only passed to Sprite.Create, which ignores it.
	public struct Vector2
	{
		public Vector2(float x, float y)
		{
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 forward
		{
			get { return new Vector3(0f, 0f, 1f); }
		}

		// t is clamped to [0, 1]; as in Unity, the result at 1 is a + (b - a), which rounding may leave off b.
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = t < 0f ? 0f : t > 1f ? 1f : t;
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	// Only passed to Sprite.Create, which ignores it.
	public struct Rect
	{
		public Rect(float x, float y, float width, float height)
		{
		}
	}

	public static class Mathf
	{
		public static float Ceil(float f)
		{
			return (float)Math.Ceiling(f);
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}
	}

	public static class Random
	{
		static int currentSeed = Environment.TickCount;
		static System.Random generator = new System.Random(currentSeed);

		// Reading returns the last value set; setting reseeds.
		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				generator = new System.Random(value);
			}
		}

		// max is exclusive.
		public static int Range(int min, int max)
		{
			return max > min ? generator.Next(min, max) : min;
		}
	}
}
