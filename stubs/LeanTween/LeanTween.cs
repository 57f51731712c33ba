// Stand-in for the LeanTween package (own replacement written from the game's calls).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The eases the game names. notUsed is the default value (the game reads it as "no tween") and eases as linear.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutCubic,
    easeInQuart,
    easeInQuint,
    easeOutQuint,
    easeInOutQuint,
    easeInExpo,
    easeOutExpo,
    easeOutCirc,
    easeOutBack
}

/// <summary>
/// Starts, finds and cancels tweens. Tweens run once a frame (Host.FrameUpdate) in the order they were made,
/// from the frame after the one that made them; each takes its start value when it starts (after its delay).
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    private static readonly Dictionary<int, LTDescr> s_ById = new Dictionary<int, LTDescr>();
    private static int s_NextId = 1;

    static LeanTween()
    {
        Host.FrameUpdate += Update;
        Host.WorldReset += Clear;
    }

    // ----- timers and values -----

    /// <summary>Calls callback once delay seconds have passed (scaled time unless told otherwise).</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr d = Push(null, null, delayTime, null);
        d.setOnComplete(callback);
        return d;
    }

    /// <summary>Tweens a number from → to; each frame's value goes to setOnUpdate.</summary>
    public static LTDescr value(float from, float to, float time) => Value(null, from, to, time);

    /// <summary>Tweens a number on behalf of gameObject (it stops when gameObject is destroyed).</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time) => Value(gameObject, from, to, time);

    /// <summary>Tweens a number on behalf of gameObject, giving each value to callOnUpdate.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Value(gameObject, from, to, time).setOnUpdate(callOnUpdate);

    private static LTDescr Value(GameObject owner, float from, float to, float time)
    {
        LTDescr d = Push(owner, owner, time, null);
        d.m_Init = () => e => d.Report(Mathf.LerpUnclamped(from, to, e));
        return d;
    }

    // ----- transforms -----

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        TweenVector(gameObject, time, t => t.position, (t, v) => t.position = v, _ => to);

    /// <summary>Moves to (x, y) keeping the object's z.</summary>
    public static LTDescr move(GameObject gameObject, Vector2 to, float time) =>
        TweenVector(gameObject, time, t => t.position, (t, v) => t.position = v, from => new Vector3(to.x, to.y, from.z));

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        TweenVector(gameObject, time, t => t.localPosition, (t, v) => t.localPosition = v, _ => to);

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) =>
        TweenFloat(gameObject, gameObject.transform, time, t => t.localPosition.x, (t, v) => t.localPosition = With(t.localPosition, 0, v), to);

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        TweenFloat(gameObject, gameObject.transform, time, t => t.localPosition.y, (t, v) => t.localPosition = With(t.localPosition, 1, v), to);

    /// <summary>Moves a UI element's anchored x.</summary>
    public static LTDescr moveX(RectTransform rectTrans, float to, float time) =>
        TweenFloat(rectTrans.gameObject, rectTrans, time, t => ((RectTransform)t).anchoredPosition.x,
            (t, v) => { var r = (RectTransform)t; r.anchoredPosition = new Vector2(v, r.anchoredPosition.y); }, to);

    /// <summary>Moves a UI element's anchored y.</summary>
    public static LTDescr moveY(RectTransform rectTrans, float to, float time) =>
        TweenFloat(rectTrans.gameObject, rectTrans, time, t => ((RectTransform)t).anchoredPosition.y,
            (t, v) => { var r = (RectTransform)t; r.anchoredPosition = new Vector2(r.anchoredPosition.x, v); }, to);

    /// <summary>Turns the object's world Euler angles to `to`, each axis the short way round.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) =>
        TweenVector(gameObject, time, t => t.eulerAngles, (t, v) => t.eulerAngles = v,
            from => new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z)));

    /// <summary>Turns the local z angle from its current value to `to` in degrees, unwrapped (720 is two turns).</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time) =>
        TweenFloat(gameObject, gameObject.transform, time, t => t.localEulerAngles.z, (t, v) => t.localEulerAngles = With(t.localEulerAngles, 2, v), to);

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        TweenVector(gameObject, time, t => t.localScale, (t, v) => t.localScale = v, _ => to);

    public static LTDescr scaleX(GameObject gameObject, float to, float time) =>
        TweenFloat(gameObject, gameObject.transform, time, t => t.localScale.x, (t, v) => t.localScale = With(t.localScale, 0, v), to);

    public static LTDescr scaleY(GameObject gameObject, float to, float time) =>
        TweenFloat(gameObject, gameObject.transform, time, t => t.localScale.y, (t, v) => t.localScale = With(t.localScale, 1, v), to);

    // ----- colours -----

    /// <summary>Fades the sprites of the object and its children to alpha `to`.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        LTDescr d = Push(gameObject, gameObject, time, null);
        d.m_Init = () =>
        {
            SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
            SpriteRenderer own = gameObject.GetComponent<SpriteRenderer>() ?? (renderers.Length > 0 ? renderers[0] : null);
            float from = own != null ? own.color.a : 1f;
            return e =>
            {
                float a = Mathf.LerpUnclamped(from, to, e);
                foreach (SpriteRenderer r in renderers)
                    if (r != null) r.color = WithAlpha(r.color, a);
                d.Report(a);
            };
        };
        return d;
    }

    /// <summary>Fades the UI graphics of the element and its children to alpha `to`.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time) => GraphicAlpha<Graphic>(rectTrans, to, time);

    /// <summary>Fades the UI texts of the element and its children to alpha `to`.</summary>
    public static LTDescr alphaText(RectTransform rectTransform, float to, float time) => GraphicAlpha<Text>(rectTransform, to, time);

    /// <summary>Tweens a CanvasGroup's alpha.</summary>
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        LTDescr d = Push(canvasGroup.gameObject, canvasGroup, time, null);
        d.m_Init = () =>
        {
            float from = canvasGroup.alpha;
            return e =>
            {
                float a = Mathf.LerpUnclamped(from, to, e);
                canvasGroup.alpha = a;
                d.Report(a);
            };
        };
        return d;
    }

    /// <summary>Tweens the colour of the element's own UI graphic.</summary>
    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        LTDescr d = Push(rectTrans.gameObject, rectTrans, time, null);
        d.m_Init = () =>
        {
            Graphic graphic = rectTrans.GetComponent<Graphic>();
            Color from = graphic != null ? graphic.color : to;
            return e =>
            {
                if (graphic != null) graphic.color = Color.LerpUnclamped(from, to, e);
                d.Report(e);
            };
        };
        return d;
    }

    // ----- finding and stopping -----

    /// <summary>The running (or waiting) tween of that id; null once it is over or cancelled.</summary>
    public static LTDescr descr(int uniqueId) => s_ById.TryGetValue(uniqueId, out LTDescr d) ? d : null;

    /// <summary>Stops the tween without completing it.</summary>
    public static void cancel(int uniqueId)
    {
        if (s_ById.TryGetValue(uniqueId, out LTDescr d)) Remove(d);
    }

    /// <summary>Stops every tween on that object without completing them.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in s_Tweens.ToArray())
            if (!ReferenceEquals(d.m_GameObject, null) && ReferenceEquals(d.m_GameObject, gameObject)) Remove(d);
    }

    /// <summary>Stops every tween without completing them.</summary>
    public static void cancelAll()
    {
        foreach (LTDescr d in s_Tweens.ToArray()) Remove(d);
    }

    // ----- running -----

    private static LTDescr Push(GameObject gameObject, Object owner, float time, Func<Action<float>> init)
    {
        var d = new LTDescr(s_NextId++, gameObject, owner, time, Time.frameCount) { m_Init = init };
        s_Tweens.Add(d);
        s_ById[d.id] = d;
        return d;
    }

    private static LTDescr TweenVector(GameObject gameObject, float time, Func<Transform, Vector3> get, Action<Transform, Vector3> set,
        Func<Vector3, Vector3> target)
    {
        Transform tr = gameObject.transform;
        LTDescr d = Push(gameObject, tr, time, null);
        d.m_Init = () =>
        {
            Vector3 from = get(tr);
            Vector3 to = target(from);
            return e =>
            {
                set(tr, Vector3.LerpUnclamped(from, to, e));
                d.Report(e);
            };
        };
        return d;
    }

    private static LTDescr TweenFloat(GameObject gameObject, Transform tr, float time, Func<Transform, float> get, Action<Transform, float> set, float to)
    {
        LTDescr d = Push(gameObject, tr, time, null);
        d.m_Init = () =>
        {
            float from = get(tr);
            return e =>
            {
                set(tr, Mathf.LerpUnclamped(from, to, e));
                d.Report(e);
            };
        };
        return d;
    }

    private static LTDescr GraphicAlpha<T>(RectTransform rectTrans, float to, float time) where T : Graphic
    {
        LTDescr d = Push(rectTrans.gameObject, rectTrans, time, null);
        d.m_Init = () =>
        {
            T[] graphics = rectTrans.GetComponentsInChildren<T>(true);
            T own = rectTrans.GetComponent<T>() ?? (graphics.Length > 0 ? graphics[0] : null);
            float from = own != null ? own.color.a : 1f;
            return e =>
            {
                float a = Mathf.LerpUnclamped(from, to, e);
                foreach (T g in graphics)
                    if (g != null) g.color = WithAlpha(g.color, a);
                d.Report(a);
            };
        };
        return d;
    }

    private static Vector3 With(Vector3 v, int axis, float value)
    {
        v[axis] = value;
        return v;
    }

    private static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

    private static void Remove(LTDescr d)
    {
        if (d.m_Removed) return;
        d.m_Removed = true;
        s_Tweens.Remove(d);
        s_ById.Remove(d.id);
    }

    private static void Update()
    {
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (d.m_Removed || d.m_CreatedFrame >= Time.frameCount) continue;
            Host.Guard(() => Step(d));
        }
    }

    /// <summary>Moves one tween on by this frame's time: delay, start, eased value, loops, completion.</summary>
    private static void Step(LTDescr d)
    {
        if (d.m_HasOwner && d.m_Owner == null)
        {
            Remove(d); // its object was destroyed: the tween stops, nothing more is called
            return;
        }
        double dt = d.m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (d.m_DelayLeft > 0.0)
        {
            d.m_DelayLeft -= dt;
            if (d.m_DelayLeft > 0.0) return;
            dt = -d.m_DelayLeft;
            d.m_DelayLeft = 0.0;
        }
        if (d.m_Apply == null) d.m_Apply = d.m_Init?.Invoke() ?? (e => d.Report(e));

        d.m_Passed += dt;
        bool legDone = d.m_Time <= 0f || d.m_Passed >= d.m_Time - 1e-6;
        float ratio = legDone ? 1f : (float)(d.m_Passed / d.m_Time);
        float eased = Ease.Evaluate(d.m_Ease, d.m_Forward ? ratio : 1f - ratio);
        d.m_Apply(eased);
        if (d.m_Removed || !legDone) return;

        if (d.m_Loops != 0)
        {
            if (d.m_Loops > 0) d.m_Loops--;
            if (d.m_Loops != 0)
            {
                if (d.m_PingPong) d.m_Forward = !d.m_Forward;
                d.m_Passed = 0.0;
                return;
            }
        }
        Remove(d);
        d.m_OnComplete?.Invoke();
    }

    private static void Clear()
    {
        s_Tweens.Clear();
        s_ById.Clear();
    }

    /// <summary>The standard easing curves: progress 0..1 in, eased progress out (0 at 0, 1 at 1).</summary>
    private static class Ease
    {
        internal static float Evaluate(LeanTweenType type, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (type)
            {
                case LeanTweenType.easeOutCubic: return 1f - Pow(1f - t, 3);
                case LeanTweenType.easeInQuart: return Pow(t, 4);
                case LeanTweenType.easeInQuint: return Pow(t, 5);
                case LeanTweenType.easeOutQuint: return 1f - Pow(1f - t, 5);
                case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(-2f * t + 2f, 5) / 2f;
                case LeanTweenType.easeInExpo: return Mathf.Pow(2f, 10f * t - 10f);
                case LeanTweenType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
                case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case LeanTweenType.easeOutBack:
                    const float c1 = 1.70158f, c3 = c1 + 1f;
                    return 1f + c3 * Pow(t - 1f, 3) + c1 * Pow(t - 1f, 2);
                default: return t; // linear, notUsed
            }
        }

        private static float Pow(float x, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++) r *= x;
            return r;
        }
    }
}

/// <summary>One tween: its id, time passed, and the setters the game chains on it.</summary>
public class LTDescr
{
    internal readonly GameObject m_GameObject;
    internal readonly Object m_Owner;
    internal readonly bool m_HasOwner;
    internal readonly float m_Time;
    internal readonly int m_CreatedFrame;
    internal Func<Action<float>> m_Init;
    internal Action<float> m_Apply;
    internal Action<float> m_OnUpdate;
    internal Action m_OnComplete;
    internal LeanTweenType m_Ease = LeanTweenType.linear;
    internal bool m_IgnoreTimeScale;
    internal double m_DelayLeft;
    internal double m_Passed;
    internal int m_Loops;
    internal bool m_PingPong;
    internal bool m_Forward = true;
    internal bool m_Removed;

    internal LTDescr(int id, GameObject gameObject, Object owner, float time, int createdFrame)
    {
        this.id = id;
        m_GameObject = gameObject;
        m_Owner = owner;
        m_HasOwner = !ReferenceEquals(owner, null);
        m_Time = time;
        m_CreatedFrame = createdFrame;
    }

    /// <summary>The id that LeanTween.descr and LeanTween.cancel take.</summary>
    public int id { get; }

    /// <summary>Seconds run in the current pass (after the delay).</summary>
    public float passed => (float)m_Passed;

    public LTDescr setEase(LeanTweenType easeType)
    {
        m_Ease = easeType;
        return this;
    }

    public LTDescr setEaseOutCirc() => setEase(LeanTweenType.easeOutCirc);

    public LTDescr setEaseOutExpo() => setEase(LeanTweenType.easeOutExpo);

    public LTDescr setEaseOutQuint() => setEase(LeanTweenType.easeOutQuint);

    public LTDescr setEaseOutCubic() => setEase(LeanTweenType.easeOutCubic);

    /// <summary>Waits this many seconds (on the tween's clock) before starting.</summary>
    public LTDescr setDelay(float delay)
    {
        m_DelayLeft = delay;
        return this;
    }

    /// <summary>Called each frame with the tweened value (value tweens, alphas) or the eased progress (the others).</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        m_OnUpdate = onUpdate;
        return this;
    }

    /// <summary>Called once when the tween ends (not when it is cancelled or its object destroyed).</summary>
    public LTDescr setOnComplete(Action onComplete)
    {
        m_OnComplete = onComplete;
        return this;
    }

    /// <summary>True: runs on unscaled time (Time.unscaledDeltaTime), so it goes on while the game is paused.</summary>
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        m_IgnoreTimeScale = useUnScaledTime;
        return this;
    }

    /// <summary>Goes to the end and back again; loops is the number of there-and-back trips (negative or none: for ever).</summary>
    public LTDescr setLoopPingPong(int loops = -1)
    {
        m_PingPong = true;
        m_Loops = loops < 0 ? -1 : Math.Max(1, loops) * 2;
        return this;
    }

    /// <summary>Plays the tween this many times from its start (negative: for ever); completes after the last.</summary>
    public LTDescr setRepeat(int repeat)
    {
        m_PingPong = false;
        m_Loops = repeat < 0 ? -1 : Math.Max(1, repeat);
        return this;
    }

    internal void Report(float value) => m_OnUpdate?.Invoke(value);
}
