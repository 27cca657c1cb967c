// Stand-in for NGUI, the UI plug-in that the menus are built with: panels and sliders that clamp
// to 0..1 as NGUI's do, labels, buttons, the position and scale tweens, and SpringPanel with this
// game's own static instance.
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    float panelAlpha = 1;
    public float alpha { get => panelAlpha; set => panelAlpha = Math.Clamp(value, 0f, 1f); }
}

public class UISlider : MonoBehaviour
{
    float sliderValue;
    public float value { get => sliderValue; set => sliderValue = Math.Clamp(value, 0f, 1f); }
}

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour { }

public class UIScrollView : MonoBehaviour { }

public class UIButton : MonoBehaviour
{
    /// <summary>The button being clicked, which the host sets.</summary>
    public static UIButton current;
}

/// <summary>
/// While enabled, moves from "from" to "to" over duration seconds after delay, then disables
/// itself; PlayReverse goes back. One that is enabled in the scene plays forward at start.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public Vector3 from, to;
    public float duration = 1f, delay;
    float waited;
    int direction = 1;

    public float tweenFactor { get; private set; }

    public void Play() => Begin(1);
    public void PlayReverse() => Begin(-1);

    void Begin(int dir)
    {
        direction = dir;
        waited = 0;
        enabled = true;
    }

    protected void Update()
    {
        if ((waited += Time.deltaTime) < delay) return;
        tweenFactor = Math.Clamp(tweenFactor + direction * Time.deltaTime / duration, 0f, 1f);
        Apply(Vector3.Lerp(from, to, tweenFactor));
        if (tweenFactor == (direction > 0 ? 1 : 0)) enabled = false;
    }

    protected abstract void Apply(Vector3 value);
}

public class TweenPosition : UITweener
{
    protected override void Apply(Vector3 value) => transform.localPosition = value;
}

public class TweenScale : UITweener
{
    protected override void Apply(Vector3 value) => transform.localScale = value;
}

public class SpringPanel : MonoBehaviour
{
    public static SpringPanel instance;
    public Vector3 target;

    void Awake()
    {
        instance = this;
    }
}
