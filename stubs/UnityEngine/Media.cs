// Stand-in for the Unity engine's sound, particles, animation and textures, kept as plain state
// (nothing is heard or drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip current;
		public float pitch = 1;
		public bool loop;

		public bool isPlaying { get; private set; }

		/// <summary>Another clip stops what is playing.</summary>
		public AudioClip clip
		{
			get { return current; }
			set
			{
				isPlaying &= value == current;
				current = value;
			}
		}

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class ParticleSystem : Component
	{
		public bool enableEmission = true;
		bool playing;

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit;

		public void Emit() { emit = true; }
	}

	public sealed class Animator : Behaviour
	{
		readonly HashSet<string> triggers = new HashSet<string>();

		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
	}

	public enum TextureFormat { RGB24 }

	/// <summary>A blank texture: reading the screen into it changes nothing.</summary>
	public sealed class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}
}
