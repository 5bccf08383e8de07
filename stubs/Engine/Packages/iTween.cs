// Stand-in for iTween (Pixelplacement): MoveTo/ScaleTo on the frame loop, "oncomplete" sent with SendMessage.
using System.Collections;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class iTween
{
    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var t = target.transform;
        var pts = new[] { t.position }.Concat(args["path"] is Vector3[] path ? path : new[] { (Vector3)args["position"] }).ToArray();
        Run(target, "move", args, p => t.position = ShortcutExtensions.PathPoint(pts, p));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var t = target.transform;
        Vector3 from = t.localScale, to = (Vector3)args["scale"];
        Run(target, "scale", args, p => t.localScale = p >= 1f ? to : Vector3.LerpUnclamped(from, to, p));
    }

    // A new tween of a kind replaces the one of that kind running on the object, as iTween does.
    static void Run(GameObject target, string kind, Hashtable args, System.Action<float> apply)
    {
        TweenRunner.Kill(target, kind);
        var tw = TweenRunner.Add(target, args["time"] is object o ? System.Convert.ToSingle(o) : 1f, apply, kind);
        if (args["oncomplete"] is string method)
        {
            var receiver = args["oncompletetarget"] as GameObject ?? target;
            tw.OnComplete(() => { if (receiver != null) receiver.SendMessage(method); });
        }
    }
}
