// Stand-in for iTween: each tween is an iTween component on its object that runs over game time
// (linear, after its delay), sends "onupdate" with the current value each frame and "oncomplete" at
// the end (to "onupdatetarget"/"oncompletetarget", else to the object), then removes itself.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each static call adds a new iTween component through Launch, which stores the argument table and
/// the start and end values. Update counts down the delay, then advances a 0–1 fraction clamped by
/// the tween's time and applies it according to the tween's kind. On reaching 1, the tween marks
/// itself stopped before sending its completion message.
/// </summary>
public class iTween : MonoBehaviour
{
    public bool isRunning;

    Hashtable args;
    string kind;
    float elapsed;
    float delay;
    float time = 1f;
    object from;
    object to;
    Vector3[] path;
    Vector3 origin;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>An idle tween component, as iTween warms itself up.</summary>
    public static void Init(GameObject target)
    {
        if (target.GetComponent<iTween>() == null) target.AddComponent<iTween>();
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var start = target.transform.position;
        Vector3[] path = args["path"] as Vector3[];
        var end = path != null ? path[path.Length - 1] : args.Contains("position") ? (Vector3)args["position"] : Axes(args, start, false);
        Launch(target, "move", args, start, end, path != null ? Prepend(start, path) : null);
    }

    public static void MoveAdd(GameObject target, Hashtable args)
    {
        var start = target.transform.position;
        var end = args.Contains("amount") ? start + (Vector3)args["amount"] : Axes(args, start, true);
        Launch(target, "move", args, start, end, null);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, "scale", args, target.transform.localScale, (Vector3)args["scale"], null);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, "value", args, args["from"], args["to"], null);
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, "punchscale", args, target.transform.localScale, args["amount"], null);
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    public static void PunchRotation(GameObject target, Vector3 amount, float time)
    {
        Launch(target, "punchrotation", Hash("amount", amount, "time", time), target.transform.eulerAngles, amount, null);
    }

    /// <summary>Stops the object's tweens where they are, without their callbacks.</summary>
    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            if (tween.kind == null) continue;
            tween.isRunning = false;
            tween.kind = "stopped";
            Destroy(tween);
        }
    }

    static Vector3 Axes(Hashtable args, Vector3 start, bool add)
    {
        float Axis(string key, float value) { return args.Contains(key) ? (add ? value : 0) + Convert.ToSingle(args[key]) : value; }
        return new Vector3(Axis("x", start.x), Axis("y", start.y), Axis("z", start.z));
    }

    static Vector3[] Prepend(Vector3 start, Vector3[] path)
    {
        var all = new Vector3[path.Length + 1];
        all[0] = start;
        path.CopyTo(all, 1);
        return all;
    }

    static void Launch(GameObject target, string kind, Hashtable args, object from, object to, Vector3[] path)
    {
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.from = from;
        tween.to = to;
        tween.path = path;
        tween.origin = kind == "punchrotation" ? target.transform.eulerAngles : target.transform.localScale;
        tween.isRunning = true;
        if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
        if (args.Contains("delay")) tween.delay = Convert.ToSingle(args["delay"]);
    }

    void Update()
    {
        if (kind == null || kind == "stopped") return;
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            return;
        }
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1f : Mathf.Clamp01(elapsed / time);
        Apply(t);
        if (t < 1f) return;
        kind = "stopped";
        isRunning = false;
        Destroy(this);
        Callback("oncomplete");
    }

    void Apply(float t)
    {
        switch (kind)
        {
            case "move":
                transform.position = path != null ? AlongPath(t) : Vector3.Lerp((Vector3)from, (Vector3)to, t);
                break;
            case "scale":
                transform.localScale = Vector3.Lerp((Vector3)from, (Vector3)to, t);
                break;
            case "punchscale":
                transform.localScale = origin + (Vector3)to * (Mathf.Sin(t * Mathf.PI * 4) * (1 - t));
                break;
            case "punchrotation":
                transform.eulerAngles = origin + (Vector3)to * (Mathf.Sin(t * Mathf.PI * 4) * (1 - t));
                break;
            case "value":
                Callback("onupdate", Value(t));
                break;
        }
    }

    /// <summary>
    /// The path is walked as straight segments between points, with equal time per segment whatever
    /// its length, where iTween itself follows a curve through the points.
    /// </summary>
    Vector3 AlongPath(float t)
    {
        float scaled = t * (path.Length - 1);
        int i = Math.Min((int)scaled, path.Length - 2);
        return Vector3.Lerp(path[i], path[i + 1], scaled - i);
    }

    object Value(float t)
    {
        if (from is Color a && to is Color b)
        {
            return new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
        }
        if (from is Vector3 v && to is Vector3 w) return Vector3.Lerp(v, w, t);
        return Mathf.Lerp(Convert.ToSingle(from), Convert.ToSingle(to), t);
    }

    void Callback(string name, object value = null)
    {
        if (!(args[name] is string method)) return;
        var target = args[name + "target"] as GameObject ?? gameObject;
        target.SendMessage(method, value ?? args[name + "params"], SendMessageOptions.DontRequireReceiver);
    }
}
