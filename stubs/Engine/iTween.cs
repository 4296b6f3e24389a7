// Stand-in of iTween, the tweening library: Hash and FadeTo, which animates the alpha of the
// object's Renderer material over time, once ("none") or back and forth ("pingPong").
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private float from;
    private float to;
    private float duration;
    private string loopType;
    private float elapsed;
    private bool back;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = target.GetComponent<Renderer>().material.color.a;
        tween.to = Convert.ToSingle(args["alpha"]);
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.loopType = args.ContainsKey("loopType") ? (string)args["loopType"] : "none";
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        float k = Mathf.Clamp01(elapsed / duration);
        var material = GetComponent<Renderer>().material;
        var color = material.color;
        // The alpha moves linearly and keys such as easetype or delay are ignored; iTween itself
        // eases with easeOutExpo by default.
        color.a = back ? Mathf.Lerp(to, from, k) : Mathf.Lerp(from, to, k);
        material.color = color;
        if (k < 1)
            return;
        if (loopType == "pingPong")
        {
            back = !back;
            elapsed = 0;
        }
        else
        {
            Destroy(this);
        }
    }
}
