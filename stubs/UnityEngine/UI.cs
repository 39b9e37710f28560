// Stand-in for the Unity engine's UI graphics (UnityEngine.UI: Graphic, Image, Text), written for this
// project's scripts.
using System;

namespace UnityEngine.UI
{
	/// <summary>A UI graphic with a colour whose alpha CrossFadeAlpha fades on the engine clock.</summary>
	public class Graphic : MonoBehaviour
	{
		Color baseColor = Color.white;
		float fadeFrom = 1f, fadeTo = 1f, fadeTime;
		double fadeStart;
		bool fadeReal;

		public Color color
		{
			get
			{
				Color c = baseColor;
				double elapsed = (fadeReal ? Time.real : Time.now) - fadeStart;
				c.a *= fadeTime <= 0f ? fadeTo : Mathf.Lerp(fadeFrom, fadeTo, (float)(elapsed / fadeTime));
				return c;
			}
			set { baseColor = value; }
		}

		/// <summary>Fades the alpha multiplier to alpha over duration seconds (real time when ignoreTimeScale).</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			fadeFrom = baseColor.a == 0f ? 0f : color.a / baseColor.a;
			fadeTo = alpha;
			fadeTime = duration;
			fadeReal = ignoreTimeScale;
			fadeStart = ignoreTimeScale ? Time.real : Time.now;
		}
	}

	public class Image : Graphic { }

	public class Text : Graphic
	{
		public string text = "";
	}
}
