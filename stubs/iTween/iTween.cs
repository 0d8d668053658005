// Stand-in for iTween: ScaleTo and MoveTo run over time on a component of the target, with the
// keys the game's scripts pass. A new tween of the same kind on an object replaces the old one;
// oncomplete sends its message when the tween ends. Easing is not modelled: tweens run linearly.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutBack,
        easeInBack
    }

    public enum LoopType
    {
        none,
        pingPong
    }

    private bool scaling;
    private bool local;
    private Vector3 from;
    private Vector3 to;
    private float duration;
    private float elapsed;
    private Hashtable args;

    /// <summary>
    /// Pairs the arguments as key, value; a last argument with no partner is dropped silently,
    /// whereas iTween itself logs an error for an odd count and returns null.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, true, args);
        tween.from = target.transform.localScale;
        tween.to = (Vector3)args["scale"];
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, false, args);
        tween.from = tween.local ? target.transform.localPosition : target.transform.position;
        tween.to = new Vector3(Axis(args, "x", tween.from.x), Axis(args, "y", tween.from.y), Axis(args, "z", tween.from.z));
    }

    private static float Axis(Hashtable args, string key, float current)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : current;
    }

    /// <summary>
    /// Only the keys read here and in Update take effect: delay and speed are never read, unlike
    /// iTween, which honours both.
    /// </summary>
    private static iTween Launch(GameObject target, bool scaling, Hashtable args)
    {
        foreach (Component old in target.components.ToArray())
        {
            if (old is iTween running && running.scaling == scaling)
            {
                Destroy(running);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.scaling = scaling;
        tween.args = args;
        tween.local = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1;
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float factor = Mathf.Clamp01(elapsed / duration);
        bool pingPong = args.ContainsKey("looptype") && (LoopType)args["looptype"] == LoopType.pingPong;
        if (pingPong && (int)(elapsed / duration) % 2 == 1)
        {
            factor = 1 - (elapsed % duration) / duration;
        }
        else if (pingPong)
        {
            factor = (elapsed % duration) / duration;
        }
        Apply(Vector3.Lerp(from, to, factor));
        if (factor >= 1 && !pingPong)
        {
            Destroy(this);
            if (args.ContainsKey("oncomplete"))
            {
                GameObject receiver = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
                receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
            }
        }
    }

    private void Apply(Vector3 value)
    {
        if (scaling)
        {
            transform.localScale = value;
        }
        else if (local)
        {
            transform.localPosition = value;
        }
        else
        {
            transform.position = value;
        }
    }
}
