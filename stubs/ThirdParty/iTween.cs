// Stands in for iTween: each tween is an iTween component on its target, run by Update on the engine stand-in's time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad, easeOutCubic, easeInOutCubic, easeOutExpo, easeInOutExpo }

    static readonly List<iTween> tweens = new List<iTween>();

    string type;
    Hashtable args;
    float time, delay, elapsed, from1, to1, fromPitch, toPitch;
    Vector3 from3, to3;
    bool started, stopped;
    AudioSource source;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>
    /// This does nothing here, unlike iTween, whose Init adds a component ahead of time so the
    /// first tween on the object does not hitch.
    /// </summary>
    public static void Init(GameObject target) { }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        Launch(target, Hash("volume", volume, "pitch", pitch, "time", time), "audio");
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in tweens.ToArray())
            if (tween.gameObject == target) tween.Dispose();
    }

    // As iTween's CleanArgs: keys lower-cased, int and double values made float.
    static void Launch(GameObject target, Hashtable args, string type)
    {
        var clean = new Hashtable();
        foreach (DictionaryEntry e in args)
            clean[e.Key.ToString().ToLower()] = e.Value is int i ? (float)i : e.Value is double d ? (float)d : e.Value;
        tweens.RemoveAll(t => t == null);
        var tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.args = clean;
        tween.time = clean.ContainsKey("time") ? (float)clean["time"] : 1f;
        tween.delay = clean.ContainsKey("delay") ? (float)clean["delay"] : 0f;
        tweens.Add(tween);
    }

    void Update()
    {
        if (stopped) return;
        if (!started)
        {
            delay -= Time.deltaTime;
            if (delay > 0f) return;
            Begin();
        }
        elapsed += Time.deltaTime;
        if (time > 0f && elapsed < time)
        {
            Apply(elapsed / time);
            return;
        }
        // A tween runs once and ends here; looptype, ignoretimescale and other iTween keys are
        // never read, unlike iTween, which loops and ping-pongs on request.
        Apply(1f);
        Dispose();
        CallBack("oncomplete");
    }

    // Targets are taken when the tween starts; a newer move, scale or audio tween replaces a running one of its kind.
    void Begin()
    {
        started = true;
        if (type != "value")
            foreach (var other in tweens.ToArray())
                if (other != this && other.started && other.type == type && other.gameObject == gameObject) other.Dispose();
        bool local = args.ContainsKey("islocal") && (bool)args["islocal"];
        switch (type)
        {
            case "move":
                from3 = local ? transform.localPosition : transform.position;
                to3 = args.ContainsKey("position") ? (Vector3)args["position"] : Axes(from3);
                break;
            case "scale":
                from3 = transform.localScale;
                to3 = args.ContainsKey("scale") ? (Vector3)args["scale"] : Axes(from3);
                break;
            case "audio":
                source = GetComponent<AudioSource>();
                from1 = source.volume; to1 = (float)args["volume"];
                fromPitch = source.pitch; toPitch = (float)args["pitch"];
                break;
            default:
                from1 = (float)args["from"]; to1 = (float)args["to"];
                break;
        }
        if (args.ContainsKey("speed"))
            time = (to3 - from3).magnitude / (float)args["speed"];
    }

    Vector3 Axes(Vector3 v)
    {
        if (args.ContainsKey("x")) v.x = (float)args["x"];
        if (args.ContainsKey("y")) v.y = (float)args["y"];
        if (args.ContainsKey("z")) v.z = (float)args["z"];
        return v;
    }

    void Apply(float t)
    {
        // Only an EaseType value works here: an ease name given as a string fails the cast, unlike
        // iTween, which also accepts names such as "easeOutQuad".
        float e = Ease((EaseType)(args["easetype"] ?? EaseType.easeOutExpo), t);
        Vector3 v = from3 + (to3 - from3) * e;
        switch (type)
        {
            case "move":
                if (args.ContainsKey("islocal") && (bool)args["islocal"]) transform.localPosition = v;
                else transform.position = v;
                break;
            case "scale":
                transform.localScale = v;
                break;
            case "audio":
                source.volume = from1 + (to1 - from1) * e;
                source.pitch = fromPitch + (toPitch - fromPitch) * e;
                break;
            default:
                args["onupdateparams"] = from1 + (to1 - from1) * e;
                CallBack("onupdate");
                break;
        }
    }

    void CallBack(string name)
    {
        if (!(args[name] is string method)) return;
        var target = args[name + "target"] as GameObject ?? gameObject;
        target.SendMessage(method, args[name + "params"], SendMessageOptions.DontRequireReceiver);
    }

    void Dispose()
    {
        stopped = true;
        tweens.Remove(this);
        Destroy(this);
    }

    void OnDestroy() { tweens.Remove(this); }

    static float Ease(EaseType ease, float t)
    {
        if (t >= 1f) return 1f;
        switch (ease)
        {
            case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(2f - 2f * t, 3f) / 2f;
            case EaseType.easeOutExpo: return 1f - MathF.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f) return 0f;
                return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, 10f - 20f * t)) / 2f;
            default: return t;
        }
    }
}
