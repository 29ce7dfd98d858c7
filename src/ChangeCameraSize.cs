using UnityEngine;

/// <summary>
/// Fits the game's fixed 640x960 (2:3 portrait) view inside the screen: pillarboxed with equal
/// left and right margins on a wider screen, else letterboxed with equal top and bottom margins.
/// Sits on the main camera and narrows its viewport to that view; the static values, in screen
/// pixels, map input and place the web view.
/// </summary>
public class ChangeCameraSize : MonoBehaviour
{
    private const float gameWidth = 640f;
    private const float gameHeight = 960f;

    /// <summary>
    /// Left (and right) margin.
    /// </summary>
    public static float widthMargin;
    /// <summary>
    /// Bottom (and top) margin.
    /// </summary>
    public static float heightMargin;
    public static float gameViewWidth = gameWidth;
    public static float gameViewHeight = gameHeight;
    /// <summary>
    /// The same margins as whole pixels, top measured from the top of the screen.
    /// </summary>
    public static RectOffset gameViewMargin;

    private int screenWidth;
    private int screenHeight;

    void Awake()
    {
        Resize();
    }

    void Update()
    {
        if (Screen.width != screenWidth || Screen.height != screenHeight)
        {
            Resize();
        }
    }

    private void Resize()
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        if (screenWidth <= 0 || screenHeight <= 0)
        {
            return;
        }

        float width = screenWidth;
        float height = screenHeight;
        if (width * gameHeight > height * gameWidth)
        {
            gameViewHeight = height;
            gameViewWidth = height * gameWidth / gameHeight;
            widthMargin = (width - gameViewWidth) * 0.5f;
            heightMargin = 0f;
        }
        else
        {
            gameViewWidth = width;
            gameViewHeight = width * gameHeight / gameWidth;
            widthMargin = 0f;
            heightMargin = (height - gameViewHeight) * 0.5f;
        }

        RectOffset margin = new RectOffset();
        margin.left = Mathf.RoundToInt(widthMargin);
        margin.right = screenWidth - Mathf.RoundToInt(widthMargin + gameViewWidth);
        margin.top = Mathf.RoundToInt(heightMargin);
        margin.bottom = screenHeight - Mathf.RoundToInt(heightMargin + gameViewHeight);
        gameViewMargin = margin;

        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            cam.rect = new Rect(widthMargin / width, heightMargin / height, gameViewWidth / width, gameViewHeight / height);
        }
    }
}
