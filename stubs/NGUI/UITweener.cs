// Stand-in for NGUI's UITweener: runs a tween once, forward or in reverse, over its duration on
// the frame time, shaped by its animation curve; the kinds apply the value (nothing is drawn).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public float duration = 1f;

    private float factor;
    private float direction = 1f;

    /// <summary>How far the tween is, 0 (start) to 1 (end).</summary>
    public float tweenFactor { get { return factor; } }

    /// <summary>Starts the tween towards its end (forward) or its start, from where it is.</summary>
    public void Play(bool forward)
    {
        direction = forward ? 1f : -1f;
        enabled = true;
        Update();
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Goes back to the end the tween starts from and applies it.</summary>
    public void ResetToBeginning()
    {
        factor = direction < 0f ? 1f : 0f;
        Sample(factor);
    }

    private void Update()
    {
        factor += duration > 0f ? direction * Time.deltaTime / duration : direction;
        if (duration <= 0f || factor >= 1f || factor <= 0f)
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor);
            enabled = false;
        }
        else
        {
            Sample(factor);
        }
    }

    private void Sample(float f)
    {
        float val = Mathf.Clamp01(f);
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val);
    }

    /// <summary>Applies the shaped value: 0 is the start, 1 the end.</summary>
    protected abstract void OnUpdate(float value);

    /// <summary>Adds (or reuses) the tween of the kind on the object and starts it afresh.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.factor = 0f;
        comp.direction = 1f;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        comp.enabled = true;
        return comp;
    }
}
