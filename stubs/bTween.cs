// Stand-in for the third-party tween library bTween (with its Ease enum), written for this project's
// scripts. Each tween is a TweenRunner on the tweened object; PingPong goes back and forth until stopped,
// a new tween of the same kind on an object replaces the running one, and Stop leaves the object where
// it is.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum Ease { Linear, EaseOutBack, EaseOutBounce, EaseInOutBounce }

public class bTween
{
    public enum eLoopType { None, PingPong }

    static bTween shared;
    static Dictionary<int, Tweener> tweens;
    static int lastId;

    public static bTween instance
    {
        get
        {
            if (shared == null)
            {
                shared = new bTween();
            }
            return shared;
        }
    }

    static Dictionary<int, Tweener> Tweens
    {
        get
        {
            if (tweens == null)
            {
                tweens = new Dictionary<int, Tweener>();
            }
            return tweens;
        }
    }

    public int ScaleTo(Transform target, Vector3 to, float time, eLoopType loop, Ease ease, bool ignoreTimeScale)
    {
        Vector3 from = target.localScale;
        return Launch(target.gameObject, "scale", time, loop, ease, ignoreTimeScale, p => target.localScale = TweenRunner.Mix(from, to, p));
    }

    public int ScaleFrom(Transform target, Vector3 from, float time, eLoopType loop, Ease ease, bool ignoreTimeScale)
    {
        Vector3 to = target.localScale;
        target.localScale = from;
        return ScaleTo(target, to, time, loop, ease, ignoreTimeScale);
    }

    public int MoveTo(Transform target, Vector3 to, float time, bool isLocal, eLoopType loop, Ease ease, bool ignoreTimeScale)
    {
        Vector3 from = isLocal ? target.localPosition : target.position;
        return Launch(target.gameObject, "move", time, loop, ease, ignoreTimeScale, p =>
        {
            if (isLocal) target.localPosition = TweenRunner.Mix(from, to, p); else target.position = TweenRunner.Mix(from, to, p);
        });
    }

    public int MoveFrom(Transform target, Vector3 from, float time, bool isLocal, eLoopType loop, Ease ease, bool ignoreTimeScale)
    {
        Vector3 to = isLocal ? target.localPosition : target.position;
        if (isLocal) target.localPosition = from; else target.position = from;
        return MoveTo(target, to, time, isLocal, loop, ease, ignoreTimeScale);
    }

    public int AlphaTo(SpriteRenderer target, float alpha, float time, eLoopType loop, Ease ease, bool ignoreTimeScale)
    {
        return Launch(target.gameObject, "alpha", time, loop, ease, ignoreTimeScale, TweenRunner.Fade(() => target.color, c => target.color = c, alpha));
    }

    public int AlphaTo(TextMesh target, float alpha, float time, eLoopType loop, Ease ease, bool ignoreTimeScale)
    {
        return Launch(target.gameObject, "alpha", time, loop, ease, ignoreTimeScale, TweenRunner.Fade(() => target.color, c => target.color = c, alpha));
    }

    /// <summary>Stops the tween with this id, leaving its object where it is.</summary>
    public void Stop(int id)
    {
        Tweener tween;
        if (Tweens.TryGetValue(id, out tween))
        {
            tween.End();
        }
    }

    /// <summary>Stops every tween on the object and every tween registered for it.</summary>
    public void Stop(GameObject go)
    {
        foreach (Tweener tween in new List<Tweener>(Tweens.Values))
        {
            if (tween == null || tween.owner == go || tween.gameObject == go)
            {
                tween.End();
            }
        }
    }

    /// <summary>Registers the tween with this id under the object, for Stop(GameObject).</summary>
    public void RegisterID(GameObject go, int id)
    {
        Tweener tween;
        if (Tweens.TryGetValue(id, out tween))
        {
            tween.owner = go;
        }
    }

    int Launch(GameObject go, string kind, float time, eLoopType loop, Ease ease, bool ignoreTimeScale, Action<float> apply)
    {
        int id = ++lastId;
        foreach (Tweener old in new List<Tweener>(Tweens.Values))
        {
            if (old == null || (old.gameObject == go && old.kind == kind))
            {
                old.End();
            }
        }
        if (time <= 0f)
        {
            apply(1f);
            return id;
        }
        Tweener tween = go.AddComponent<Tweener>();
        tween.id = id;
        tween.kind = kind;
        tween.time = time;
        tween.loop = loop;
        tween.ease = ease;
        tween.ignoreTimeScale = ignoreTimeScale;
        tween.apply = apply;
        Tweens[id] = tween;
        return id;
    }

    /// <summary>One running tween, a component on the tweened object.</summary>
    public class Tweener : TweenRunner
    {
        internal int id;
        internal GameObject owner;
        internal eLoopType loop;
        internal Ease ease;

        protected override bool IsRunning()
        {
            Tweener registered;
            return Tweens.TryGetValue(id, out registered) && registered == this;
        }

        protected override void Forget()
        {
            Tweener registered;
            if (Tweens.TryGetValue(id, out registered) && ReferenceEquals(registered, this))
            {
                Tweens.Remove(id);
            }
        }

        protected override void Finished()
        {
            if (loop == eLoopType.PingPong)
            {
                Repeat(true);
            }
            else
            {
                End();
            }
        }

        protected override float Eased(float p)
        {
            switch (ease)
            {
                case Ease.EaseOutBack:
                    const float s = 1.70158f;
                    p -= 1f;
                    return p * p * ((s + 1f) * p + s) + 1f;
                case Ease.EaseOutBounce:
                    return Bounce(p);
                case Ease.EaseInOutBounce:
                    return p < 0.5f ? (1f - Bounce(1f - 2f * p)) / 2f : (1f + Bounce(2f * p - 1f)) / 2f;
                default:
                    return p;
            }
        }
    }
}
