// Stand-in for LeanTween, the tween library, which can't be had here: value, move and scale, and the
// setters chained on what they return. A tween is linear over game time and runs as a coroutine on a
// hidden object of the scene, so the frame loop advances it and a scene load ends it.
using System;
using System.Collections;
using UnityEngine;

public class LTDescr
{
    internal float time, delay;
    internal Action<float> apply;
    Action onStart, onComplete;
    internal Action<float> onUpdate;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    internal IEnumerator Run()
    {
        // The setters chained on the returned tween are called before it starts.
        yield return null;
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        onStart?.Invoke();
        for (float elapsed = 0; elapsed < time;)
        {
            elapsed = Math.Min(time, elapsed + Time.deltaTime);
            apply(elapsed / time);
            yield return null;
        }
        onComplete?.Invoke();
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween host;

    static LTDescr Begin(float time, Action<float> apply)
    {
        if (host == null || host.gameObject.destroyed)
        {
            host = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        LTDescr tween = new LTDescr { time = time, apply = apply };
        host.StartCoroutine(tween.Run());
        return tween;
    }

    public static LTDescr value(float from, float to, float time)
    {
        LTDescr tween = null;
        return tween = Begin(time, progress => tween.onUpdate?.Invoke(from + (to - from) * progress));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.position;
        return Begin(time, progress => gameObject.transform.position = from + (to - from) * progress);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.localScale;
        return Begin(time, progress => gameObject.transform.localScale = from + (to - from) * progress);
    }
}
