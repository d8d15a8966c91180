using UnityEngine;

public static class GUIHelper
{
    /// <summary>
    /// A rectangle in pixels from fractions of the screen's width and height.
    /// </summary>
    public static Rect screenRect(float x, float y, float w, float h)
    {
        return new Rect(x * Screen.width, y * Screen.height, w * Screen.width, h * Screen.height);
    }
}
