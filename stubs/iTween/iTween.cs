// Stand-in for the iTween package (own replacement written from the game's calls): position shakes only.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Shakes a transform's position: each frame it sits at a random offset within the given amount, the amount
/// shrinking to nothing over the time; at the end it is back where it started. Runs once a frame (Host.FrameUpdate).
/// </summary>
public static class iTween
{
    /// <summary>The ease argument; a shake always fades out linearly.</summary>
    public enum EaseType { linear }

    private static readonly List<Shake> s_Shakes = new List<Shake>();

    static iTween()
    {
        Host.FrameUpdate += Update;
        Host.WorldReset += s_Shakes.Clear;
    }

    /// <summary>Pairs of name and value, e.g. Hash("x", 1f, "time", 0.5f).</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs name/value pairs");
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>
    /// Shakes target's position. Arguments: "amount" (Vector3) or "x"/"y"/"z", "time" (seconds, default 1),
    /// "delay", "isLocal" (shake localPosition), "ignoretimescale" (run on unscaled time). A new shake on the
    /// same object replaces the running one and returns to the same start.
    /// </summary>
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        if (target == null) throw new ArgumentNullException(nameof(target));
        var a = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        Vector3 amount = a["amount"] is Vector3 v ? v : new Vector3(Float(a, "x", 0f), Float(a, "y", 0f), Float(a, "z", 0f));
        var shake = new Shake
        {
            Target = target.transform,
            Amount = amount,
            Time = Float(a, "time", 1f),
            Delay = Float(a, "delay", 0f),
            IsLocal = a["islocal"] is bool local && local,
            IgnoreTimeScale = a["ignoretimescale"] is bool ignore && ignore
        };
        Shake running = s_Shakes.Find(s => ReferenceEquals(s.Target, shake.Target) && s.IsLocal == shake.IsLocal);
        if (running != null)
        {
            s_Shakes.Remove(running);
            if (running.Started) { shake.Started = true; shake.Origin = running.Origin; }
        }
        s_Shakes.Add(shake);
    }

    private static float Float(Hashtable a, string name, float fallback)
    {
        object v = a[name];
        return v == null ? fallback : Convert.ToSingle(v);
    }

    private static void Update()
    {
        foreach (Shake s in s_Shakes.ToArray())
            Host.Guard(() =>
            {
                if (s.Target == null || s.Step()) s_Shakes.Remove(s);
            });
    }

    private sealed class Shake
    {
        internal Transform Target;
        internal Vector3 Amount;
        internal float Time;
        internal float Delay;
        internal bool IsLocal;
        internal bool IgnoreTimeScale;
        internal bool Started;
        internal Vector3 Origin;
        private float _elapsed;

        private Vector3 Position
        {
            get => IsLocal ? Target.localPosition : Target.position;
            set
            {
                if (IsLocal) Target.localPosition = value;
                else Target.position = value;
            }
        }

        /// <summary>One frame of the shake; true when it is over.</summary>
        internal bool Step()
        {
            float dt = IgnoreTimeScale ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.deltaTime;
            if (Delay > 0f)
            {
                Delay -= dt;
                if (Delay > 0f) return false;
                dt = -Delay;
                Delay = 0f;
            }
            if (!Started)
            {
                Started = true;
                Origin = Position;
            }
            _elapsed += dt;
            if (_elapsed >= Time)
            {
                Position = Origin;
                return true;
            }
            float strength = 1f - _elapsed / Time;
            Position = Origin + new Vector3(
                Random.Range(-1f, 1f) * Amount.x * strength,
                Random.Range(-1f, 1f) * Amount.y * strength,
                Random.Range(-1f, 1f) * Amount.z * strength);
            return false;
        }
    }
}
