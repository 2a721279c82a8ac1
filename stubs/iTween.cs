// Stand-in for iTween, the tweening library: the calls the scripts make, written from those calls.
// A tween waits out its delay (paused while its object is inactive), then replaces any running tween
// of the same kind on that object, eases to its target over "time" (1 s when not given) and, when
// done, sends "oncomplete" with "oncompleteparams" to "oncompletetarget" (else the tweened object).
// The From variants jump to the given values when they start and tween back to where they were.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Tweens are kept in one static list, and Tick steps every tween in that list on each engine tick.
/// The first Add hooks Tick onto Engine.Ticks. Begin fixes each tween's start and end values, and
/// Apply writes the eased value back to the object.
/// </summary>
public class iTween
{
    /// <summary>
    /// Only these seven ease types exist here, while iTween's own enum has many more.
    /// </summary>
    public enum EaseType { linear, easeInOutSine, easeInBack, easeOutBack, easeOutBounce, easeOutElastic, easeOutExpo }

    enum Kind { Move, Scale, Rotate, Color, Punch, Shake, Value }

    static List<iTween> tweens = new List<iTween>();
    static bool hooked;

    GameObject target;
    Kind kind;
    Hashtable args;
    bool from, started, local;
    float delay, duration, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    Vector3 start, end;
    bool[] axes = new bool[3];
    Renderer[] renderers;
    Color[] startColors, endColors;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        // An odd trailing argument is silently dropped here, while iTween's own Hash logs an error
        // and returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Add(target, Kind.Move, args, false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Add(target, Kind.Move, args, true); }
    public static void ScaleTo(GameObject target, Hashtable args) { Add(target, Kind.Scale, args, false); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Add(target, Kind.Scale, args, true); }
    public static void RotateTo(GameObject target, Hashtable args) { Add(target, Kind.Rotate, args, false); }
    public static void ColorTo(GameObject target, Hashtable args) { Add(target, Kind.Color, args, false); }
    public static void ColorFrom(GameObject target, Hashtable args) { Add(target, Kind.Color, args, true); }
    public static void PunchScale(GameObject target, Hashtable args) { Add(target, Kind.Punch, args, false); }
    public static void ShakeScale(GameObject target, Hashtable args) { Add(target, Kind.Shake, args, false); }
    public static void ValueTo(GameObject target, Hashtable args) { Add(target, Kind.Value, args, false); }

    /// <summary>Drops every tween of the object, waiting or running, without callbacks.</summary>
    public static void Stop(GameObject target) { tweens.RemoveAll(t => t.target == target); }

    static void Add(GameObject target, Kind kind, Hashtable args, bool from)
    {
        if (!hooked) { hooked = true; Engine.Ticks += Tick; }
        iTween t = new iTween { target = target, kind = kind, args = args, from = from };
        t.delay = Number(args, "delay", 0f);
        t.duration = Number(args, "time", 1f);
        t.local = args["islocal"] is bool b && b;
        object e = args["easetype"];
        if (e is EaseType et) t.ease = et;
        else if (e != null) t.ease = Enum.GetValues(typeof(EaseType)).Cast<EaseType>()
            .FirstOrDefault(v => string.Equals(v.ToString(), e.ToString(), StringComparison.OrdinalIgnoreCase));
        tweens.Add(t);
        if (t.delay <= 0) t.Begin();
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args[key] == null ? fallback : Convert.ToSingle(args[key]);
    }

    static void Tick()
    {
        foreach (iTween t in tweens.ToList())
        {
            if (!tweens.Contains(t)) continue;
            if (t.target == null) { tweens.Remove(t); continue; }
            if (!t.target.activeInHierarchy) continue;
            float dt = t.args["ignoretimescale"] is bool b && b ? Time.unscaledDeltaTime : Time.deltaTime;
            if (!t.started)
            {
                t.delay -= dt;
                if (t.delay <= 0) t.Begin();
                continue;
            }
            t.elapsed += dt;
            float p = t.duration <= 0 ? 1f : Math.Min(1f, t.elapsed / t.duration);
            t.Apply(p);
            if (p >= 1f) t.Complete();
        }
    }

    Vector3 Current
    {
        get
        {
            Transform tr = target.transform;
            switch (kind)
            {
                case Kind.Move: return local ? tr.localPosition : tr.position;
                case Kind.Rotate: return local ? tr.localEulerAngles : tr.eulerAngles;
                default: return tr.localScale;
            }
        }
        set
        {
            Transform tr = target.transform;
            if (kind == Kind.Move) { if (local) tr.localPosition = value; else tr.position = value; }
            else if (kind == Kind.Rotate) { if (local) tr.localEulerAngles = value; else tr.eulerAngles = value; }
            else tr.localScale = value;
        }
    }

    void Begin()
    {
        started = true;
        if (kind != Kind.Value)
            tweens.RemoveAll(o => o != this && o.started && o.target == target && o.kind == kind);
        if (kind == Kind.Color) BeginColor();
        else if (kind != Kind.Value)
        {
            start = Current;
            end = start;
            // Only a Vector3 is read for "position" or "scale", while iTween also accepts a
            // Transform. RotateTo's "rotation" key and the punch and shake "amount" key are never
            // read, so those tweens take their targets only from x, y and z.
            object whole = args[kind == Kind.Move ? "position" : "scale"];
            if (whole is Vector3 v && kind != Kind.Rotate) { end = v; axes = new[] { true, true, true }; }
            string[] names = { "x", "y", "z" };
            for (int i = 0; i < 3; i++)
                if (args[names[i]] != null)
                {
                    axes[i] = true;
                    float value = Convert.ToSingle(args[names[i]]);
                    if (i == 0) end.x = value; else if (i == 1) end.y = value; else end.z = value;
                }
            if (kind == Kind.Punch || kind == Kind.Shake) return;
            if (kind == Kind.Rotate) end = start + new Vector3(Turn(end.x - start.x), Turn(end.y - start.y), Turn(end.z - start.z));
            if (from) { Vector3 back = start; start = end; end = back; Current = start; }
        }
        if (duration <= 0) { Apply(1f); Complete(); }
    }

    static float Turn(float delta) { return ((delta % 360) + 540) % 360 - 180; }

    void BeginColor()
    {
        renderers = target.Tree().Select(g => g.renderer).Where(r => r != null).ToArray();
        string[] names = { "r", "g", "b", "a" };
        float[] wanted = names.Select(n => args[n] == null ? float.NaN : Convert.ToSingle(args[n])).ToArray();
        startColors = renderers.Select(r => r.material.color).ToArray();
        endColors = startColors.Select(c => new Color(Pick(wanted[0], c.r), Pick(wanted[1], c.g), Pick(wanted[2], c.b), Pick(wanted[3], c.a))).ToArray();
        if (!from) return;
        Color[] swap = startColors;
        startColors = endColors;
        endColors = swap;
        for (int i = 0; i < renderers.Length; i++) renderers[i].material.color = startColors[i];
    }

    static float Pick(float wanted, float current) { return float.IsNaN(wanted) ? current : wanted; }

    void Apply(float p)
    {
        float e = Ease(ease, p);
        switch (kind)
        {
            case Kind.Value:
                float value = Number(args, "from", 0f) + (Number(args, "to", 0f) - Number(args, "from", 0f)) * e;
                Send(args["onupdate"], args["onupdatetarget"], value);
                break;
            case Kind.Color:
                for (int i = 0; i < renderers.Length; i++)
                    if (renderers[i] != null)
                        renderers[i].material.color = Lerp(startColors[i], endColors[i], e);
                break;
            case Kind.Punch:
            case Kind.Shake:
                float fade = 1f - p;
                float wave = kind == Kind.Punch ? (float)Math.Sin(p * Math.PI * 6) * fade : UnityEngine.Random.Range(-1f, 1f) * fade;
                Current = p >= 1f ? start : start + new Vector3(axes[0] ? end.x * wave : 0, axes[1] ? end.y * wave : 0, axes[2] ? end.z * wave : 0);
                break;
            default:
                Vector3 now = Current;
                Vector3 next = start + (end - start) * e;
                Current = new Vector3(axes[0] ? next.x : now.x, axes[1] ? next.y : now.y, axes[2] ? next.z : now.z);
                break;
        }
    }

    static Color Lerp(Color a, Color b, float p)
    {
        return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
    }

    void Complete()
    {
        tweens.Remove(this);
        Send(args["oncomplete"], args["oncompletetarget"], args["oncompleteparams"]);
    }

    void Send(object method, object to, object value)
    {
        if (method == null) return;
        GameObject receiver = to as GameObject ?? target;
        if (receiver != null) receiver.SendMessage(method.ToString(), value, SendMessageOptions.DontRequireReceiver);
    }

    static float Ease(EaseType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case EaseType.linear: return t;
            case EaseType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
            case EaseType.easeInBack: return t * t * ((back + 1) * t - back);
            case EaseType.easeOutBack: { float u = t - 1; return u * u * ((back + 1) * u + back) + 1; }
            case EaseType.easeOutElastic:
                return t <= 0 || t >= 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case EaseType.easeOutBounce:
                {
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return n * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d;
                    return n * t * t + 0.984375f;
                }
            default: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
        }
    }
}
