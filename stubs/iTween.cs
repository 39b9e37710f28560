// Stand-in for the third-party tween library iTween, written for this project's scripts. Each tween is a
// TweenRunner on the tweened object ("ignoretimescale" runs it on unscaled time). A new tween of the same
// kind on an object replaces the running one, and Stop leaves the object where it is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : TweenRunner
{
    public enum EaseType { linear, easeInOutCubic, easeOutBounce }
    public enum LoopType { none, loop, pingPong }

    static List<iTween> running;

    EaseType easeType;
    LoopType loopType;
    string onComplete;

    static List<iTween> Running
    {
        get
        {
            if (running == null)
            {
                running = new List<iTween>();
            }
            return running;
        }
    }

    /// <summary>Builds the argument table from name/value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // Pairs are read two at a time and a trailing odd argument is dropped here; iTween's own
        // Hash logs an error for an odd count and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        bool local = GetBool(args, "islocal");
        Transform t = target.transform;
        Vector3 from = local ? t.localPosition : t.position;
        Vector3 to = Target(args, from);
        Launch(target, "move", args, p =>
        {
            Vector3 v = Mix(from, to, p);
            if (local) t.localPosition = v; else t.position = v;
        });
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 from = t.localScale;
        Vector3 to = Target(args, from);
        Launch(target, "scale", args, p => t.localScale = Mix(from, to, p));
    }

    /// <summary>Rotates (local euler angles) to the given angles by the shorter way.</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 from = t.localEulerAngles;
        Vector3 to = Target(args, from);
        to = new Vector3(from.x + Delta(from.x, to.x), from.y + Delta(from.y, to.y), from.z + Delta(from.z, to.z));
        Launch(target, "rotate", args, p => t.localEulerAngles = Mix(from, to, p));
    }

    /// <summary>Rotates (local euler angles) by the given amounts, each a number of full turns.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 from = t.localEulerAngles;
        Vector3 to = from + Target(args, Vector3.zero) * 360f;
        Launch(target, "rotate", args, p => t.localEulerAngles = Mix(from, to, p));
    }

    /// <summary>Fades the alpha of the object's sprites, texts and materials ("includechildren": its children's too).</summary>
    public static void ColorTo(GameObject target, Hashtable args)
    {
        float a = GetFloat(args, "a", 1f);
        // "includechildren" defaults to false in this stub, while iTween's ColorTo fades the
        // children too unless the key is set to false.
        bool children = GetBool(args, "includechildren");
        var setters = new List<Action<float>>();
        foreach (SpriteRenderer s in children ? target.GetComponentsInChildren<SpriteRenderer>() : new[] { target.GetComponent<SpriteRenderer>() })
        {
            if (s == null) continue;
            SpriteRenderer sr = s;
            setters.Add(Fade(() => sr.color, c => sr.color = c, a));
        }
        foreach (TextMesh m in children ? target.GetComponentsInChildren<TextMesh>() : new[] { target.GetComponent<TextMesh>() })
        {
            if (m == null) continue;
            TextMesh tm = m;
            setters.Add(Fade(() => tm.color, c => tm.color = c, a));
        }
        foreach (Renderer r in children ? target.GetComponentsInChildren<Renderer>() : new[] { target.GetComponent<Renderer>() })
        {
            if (r == null || r.GetComponent<SpriteRenderer>() != null || r.GetComponent<TextMesh>() != null) continue;
            Material mat = r.material;
            setters.Add(Fade(() => mat.color, c => mat.color = c, a));
        }
        Launch(target, "color", args, p => setters.ForEach(s => s(p)));
    }

    /// <summary>Stops the tweens on the object, leaving it where it is.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in Running.ToArray())
        {
            if (tween == null || tween.gameObject == target)
            {
                tween.End();
            }
        }
    }

    static void Launch(GameObject target, string kind, Hashtable args, Action<float> apply)
    {
        foreach (iTween old in Running.ToArray())
        {
            if (old == null || (old.gameObject == target && old.kind == kind))
            {
                old.End();
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.apply = apply;
        tween.time = GetFloat(args, "time", 1f);
        tween.ignoreTimeScale = GetBool(args, "ignoretimescale");
        // Without "easetype" this stub eases linearly, while iTween's default ease is easeOutExpo;
        // keys such as "delay" and "speed" are ignored here.
        tween.easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
        tween.onComplete = args["oncomplete"] as string;
        Running.Add(tween);
    }

    protected override bool IsRunning()
    {
        return Running.Contains(this);
    }

    protected override void Forget()
    {
        Running.Remove(this);
    }

    protected override void Finished()
    {
        switch (loopType)
        {
            case LoopType.loop:
                Repeat(false);
                break;
            case LoopType.pingPong:
                Repeat(true);
                break;
            default:
                End();
                if (!string.IsNullOrEmpty(onComplete))
                {
                    CallOnComplete();
                }
                break;
        }
    }

    /// <summary>Calls the "oncomplete" method on the tweened object's behaviours, as a message would.</summary>
    void CallOnComplete()
    {
        foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>())
        {
            if (behaviour == null || behaviour.gameObject != gameObject) continue;
            // Unlike iTween, which sends the message to "oncompletetarget" (the tweened object by
            // default) with "oncompleteparams", this stub ignores both keys and calls only a
            // parameterless method on the object's own behaviours.
            MethodInfo method = behaviour.GetType().GetMethod(onComplete, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(behaviour, null);
            }
        }
    }

    protected override float Eased(float p)
    {
        switch (easeType)
        {
            case EaseType.easeInOutCubic:
                return p < 0.5f ? 4f * p * p * p : 1f - (float)Math.Pow(-2f * p + 2f, 3) / 2f;
            case EaseType.easeOutBounce:
                return Bounce(p);
            default:
                return p;
        }
    }

    static float Delta(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }

    /// <summary>The "x", "y" and "z" values given, the others kept from the start value.</summary>
    static Vector3 Target(Hashtable args, Vector3 start)
    {
        return new Vector3(GetFloat(args, "x", start.x), GetFloat(args, "y", start.y), GetFloat(args, "z", start.z));
    }

    static float GetFloat(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    static bool GetBool(Hashtable args, string key)
    {
        return args.ContainsKey(key) && (bool)args[key];
    }
}
