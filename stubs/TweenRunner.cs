// Shared by the tween stand-ins (iTween, bTween): one running tween, a component on the tweened
// object, advanced every frame by Time.deltaTime (Time.unscaledDeltaTime when ignoreTimeScale) and
// ending exactly on its target.
using System;
using UnityEngine;

public abstract class TweenRunner : MonoBehaviour
{
    internal string kind;
    internal float time;
    internal bool ignoreTimeScale;
    internal Action<float> apply;
    float elapsed;
    bool forward = true;
    bool stopped;

    void Update()
    {
        if (stopped)
        {
            return;
        }
        if (!IsRunning())
        {
            // A copy made by Instantiate is not a running tween of its own.
            End();
            return;
        }
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < time)
        {
            float p = elapsed / time;
            apply(Eased(forward ? p : 1f - p));
            return;
        }
        apply(forward ? 1f : 0f);
        Finished();
    }

    /// <summary>Runs the tween again from its start, the other way round when reverse.</summary>
    protected void Repeat(bool reverse)
    {
        elapsed = 0f;
        if (reverse)
        {
            forward = !forward;
        }
    }

    /// <summary>Stops the tween where it is.</summary>
    internal void End()
    {
        stopped = true;
        Forget();
        if (this != null)
        {
            Destroy(this);
        }
    }

    /// <summary>Whether the library still counts this tween as running.</summary>
    protected abstract bool IsRunning();

    /// <summary>Removes the tween from the library's running tweens.</summary>
    protected abstract void Forget();

    /// <summary>Called when a lap has reached its end value.</summary>
    protected abstract void Finished();

    protected abstract float Eased(float p);

    /// <summary>The bounce-out easing curve.</summary>
    internal static float Bounce(float p)
    {
        if (p < 1f / 2.75f) return 7.5625f * p * p;
        if (p < 2f / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
        if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
        p -= 2.625f / 2.75f;
        return 7.5625f * p * p + 0.984375f;
    }

    internal static Vector3 Mix(Vector3 from, Vector3 to, float p)
    {
        return from + (to - from) * p;
    }

    /// <summary>A step that fades the alpha of a color from its present value to alpha.</summary>
    internal static Action<float> Fade(Func<Color> get, Action<Color> set, float alpha)
    {
        float from = get().a;
        return p =>
        {
            Color c = get();
            c.a = from + (alpha - from) * p;
            set(c);
        };
    }
}
