/*
 * Static table from string keys to English text, built once by the static constructor before the
 * class is first used.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Translation
{
    static private Dictionary<string, string> english;

    static Translation()
    {
        english = new Dictionary<string, string>()
        {
            {"p1-t1","Somewhere out there is a place wher"},
        };
    }
}
