// Stand-in for the Unity engine's rendering and audio components and assets (UnityEngine: Camera, Renderer,
// Material, SpriteRenderer, TextMesh, LineRenderer, Texture2D, Sprite, TextAsset, AudioClip, AudioSource),
// written for this project's scripts. Nothing is drawn or heard: the host prints what is visible.
using System;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along its forward axis; its screen is Screen.width x Screen.height.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		const float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		/// <summary>The first enabled camera on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in EngineHost.objects)
					if (g.activeInHierarchy)
						foreach (Component c in g.components)
							if (c is Camera cam && cam.enabled) return cam;
				return null;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		float aspect { get { return (float)Screen.width / Screen.height; } }

		internal override void Added()
		{
			if (transform.localPosition == Vector3.zero) transform.localPosition = new Vector3(0f, 0f, -10f);
		}

		Vector3 FromViewport(float vx, float vy, float z)
		{
			var local = new Vector3((vx * 2f - 1f) * orthographicSize * aspect, (vy * 2f - 1f) * orthographicSize, z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToWorldPoint(Vector3 v) { return FromViewport(v.x, v.y, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return FromViewport(p.x / pixelWidth, p.y / Screen.height, p.z); }

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3(l.x / (orthographicSize * aspect) * 0.5f + 0.5f, l.y / orthographicSize * 0.5f + 0.5f, l.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(FromViewport(p.x / pixelWidth, p.y / Screen.height, nearClipPlane), transform.rotation * Vector3.forward);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		internal Material() { }
		internal Material(Material source) { name = source.name; color = source.color; }
	}

	public class Renderer : Component
	{
		Material mat;
		Renderer matOwner;

		/// <summary>The renderer's own material instance (copied from the shared one on first use).</summary>
		public Material material
		{
			get
			{
				if (matOwner != this)
				{
					mat = mat == null ? new Material() : new Material(mat);
					matOwner = this;
				}
				return mat;
			}
			set { mat = value; matOwner = this; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Texture2D : Object { }

	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public class AudioClip : Object { }

	/// <summary>Plays nothing; prints and remembers what it would play.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Console.WriteLine("Audio: " + name + " plays " + (clip != null ? clip.name : "nothing") + (mute ? " (muted)" : ""));
		}

		public void Pause()
		{
			isPlaying = false;
			Console.WriteLine("Audio: " + name + " paused");
		}
	}
}
