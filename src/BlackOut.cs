using UnityEngine;

/// <summary>
/// The move-tag banner: fades in, stays, fades out and destroys its GameObject, about 2.5 s in all
/// at Speed 1.
/// </summary>
public class BlackOut : MonoBehaviour
{
    /// <summary>
    /// How fast the banner runs its course; 2 halves the time it shows.
    /// </summary>
    public float Speed = 1f;

    private const float appearTime = 0.25f;
    private const float displayTime = 1.75f;
    private const float vanishTime = 0.5f;

    private float elapsed;
    private Renderer target;

    void Start()
    {
        target = GetComponent<Renderer>();
        SetAlpha(0f);
    }

    void Update()
    {
        elapsed += Time.deltaTime * Speed;
        if (elapsed < appearTime)
        {
            SetAlpha(MyMath.Normalize(0f, appearTime, elapsed));
        }
        else if (elapsed < appearTime + displayTime)
        {
            SetAlpha(1f);
        }
        else if (elapsed < appearTime + displayTime + vanishTime)
        {
            SetAlpha(1f - MyMath.Normalize(appearTime + displayTime, appearTime + displayTime + vanishTime, elapsed));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void SetAlpha(float alpha)
    {
        FadeColor.SetAlpha(target, alpha);
    }
}
