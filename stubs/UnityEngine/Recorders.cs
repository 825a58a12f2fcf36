// Stand-in for the Unity engine: animation, sound, rendering and UI parts, which only record what the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Records parameters and triggers; a trigger may carry an action standing in for an animation event.
	/// </summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		internal readonly Dictionary<string, Action> _events = new Dictionary<string, Action>();

		/// <summary>
		/// Every trigger set, in order.
		/// </summary>
		public List<string> Triggers { get; } = new List<string>();

		public void SetBool(string name, bool value) => _parameters[name] = value;
		public void SetFloat(string name, float value) => _parameters[name] = value;
		public bool GetBool(string name) => _parameters.TryGetValue(name, out object v) && (bool)v;
		public float GetFloat(string name) => _parameters.TryGetValue(name, out object v) ? (float)v : 0;

		public void SetTrigger(string name)
		{
			Triggers.Add(name);
			if (_events.TryGetValue(name, out Action action)) Engine.QueueEvent(action);
		}
	}

	/// <summary>
	/// A plain sound asset.
	/// </summary>
	public class AudioClip : Object { }

	/// <summary>
	/// Records the clip playing and every one-shot with its volume.
	/// </summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1;

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public float volume { get => m_Volume; set => m_Volume = value; }
		public float pitch { get; set; } = 1;
		public bool isPlaying { get; private set; }
		public List<(AudioClip clip, float volume)> OneShots { get; } = new List<(AudioClip, float)>();

		public void Play() => isPlaying = true;
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) => OneShots.Add((clip, volumeScale));
	}

	/// <summary>
	/// A plain image asset.
	/// </summary>
	public class Sprite : Object { }

	/// <summary>
	/// Base of the renderers: only whether it is shown.
	/// </summary>
	public class Renderer : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
	}

	/// <summary>
	/// Records the sprite, size and colour it is given.
	/// </summary>
	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Vector2 m_Size = Vector2.one;
		[SerializeField] private Color m_Color = Color.white;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Vector2 size { get => m_Size; set => m_Size = value; }
		public Color color { get => m_Color; set => m_Color = value; }
	}

	/// <summary>
	/// A plain colour gradient asset.
	/// </summary>
	[Serializable]
	public class Gradient { }

	/// <summary>
	/// Records its colour gradient.
	/// </summary>
	public class TrailRenderer : Renderer
	{
		[SerializeField] private Gradient m_ColorGradient;

		public Gradient colorGradient { get => m_ColorGradient; set => m_ColorGradient = value; }
	}

	/// <summary>
	/// Records whether it is playing.
	/// </summary>
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	/// <summary>
	/// Records the shader parameters set on it.
	/// </summary>
	public class Material : Object
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public void SetVector(string name, Vector4 value) => _values[name] = value;
		public void SetFloat(string name, float value) => _values[name] = value;
		public void SetColor(string name, Color value) => _values[name] = value;
		public Vector4 GetVector(string name) => _values.TryGetValue(name, out object v) ? (Vector4)v : default;
		public float GetFloat(string name) => _values.TryGetValue(name, out object v) ? (float)v : 0;
		public Color GetColor(string name) => _values.TryGetValue(name, out object v) ? (Color)v : default;
	}
}

namespace UnityEngine.UI
{
	/// <summary>
	/// Records its text and colour.
	/// </summary>
	public class Text : Behaviour
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private Color m_Color = Color.white;

		public string text { get => m_Text; set => m_Text = value; }
		public Color color { get => m_Color; set => m_Color = value; }
	}
}
