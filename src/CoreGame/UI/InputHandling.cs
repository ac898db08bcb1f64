/*
 * Converts a distance in pixels to physical inches using the screen's reported dots per inch.
 */
using UnityEngine;

public static class InputHandling
{
    public static float PixelsToInches(float pixels)
    {
        return pixels / Screen.dpi;
    }
}
