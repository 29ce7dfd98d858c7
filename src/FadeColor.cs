using UnityEngine;

/// <summary>
/// Fades the alpha of this object's material colour over <see cref="time"/> seconds, once SetFade
/// has been called.
/// </summary>
public class FadeColor : MonoBehaviour
{
    public enum Mode
    {
        /// <summary>
        /// Linear in time.
        /// </summary>
        Line,
        /// <summary>
        /// Slow at both ends (MyMath.EaseTime).
        /// </summary>
        Ease,
    }

    /// <summary>
    /// Seconds one fade takes.
    /// </summary>
    [SerializeField]
    private float time = 1f;

    private float from;
    private float to;
    private Mode mode;
    private bool loop;
    private bool destroy;
    private float elapsed;
    private bool fading;
    private Renderer target;

    /// <summary>
    /// Starts a fade of alpha from from to to. With loop it goes back and forth for ever; else,
    /// with destroy, the GameObject is destroyed when the fade ends.
    /// </summary>
    public void SetFade(float from, float to, Mode mode, bool loop, bool destroy)
    {
        this.from = from;
        this.to = to;
        this.mode = mode;
        this.loop = loop;
        this.destroy = destroy;
        elapsed = 0f;
        fading = true;
        target = GetComponent<Renderer>();
        SetAlpha(from);
    }

    void Update()
    {
        if (!fading)
        {
            return;
        }
        elapsed += Time.deltaTime;
        float rate = MyMath.Normalize(0f, time, elapsed);
        if (mode == Mode.Ease)
        {
            rate = MyMath.EaseTime(rate);
        }
        SetAlpha(Mathf.Lerp(from, to, rate));

        if (elapsed >= time)
        {
            if (loop)
            {
                float tmp = from;
                from = to;
                to = tmp;
                elapsed = 0f;
            }
            else
            {
                fading = false;
                if (destroy)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    private void SetAlpha(float alpha)
    {
        SetAlpha(target, alpha);
    }

    /// <summary>
    /// Sets the alpha of a renderer's material colour; a missing renderer is skipped.
    /// </summary>
    public static void SetAlpha(Renderer target, float alpha)
    {
        if (target == null)
        {
            return;
        }
        Color color = target.material.color;
        color.a = alpha;
        target.material.color = color;
    }
}
