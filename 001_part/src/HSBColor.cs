/*
 * Converts between Unity's RGB colours and hue, saturation and brightness. The constructor finds
 * which channel is largest to place the hue in one of six 60° sectors, and ToColor reverses this
 * sector by sector. Alpha is carried across unchanged.
 */
using System;
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and brightness, each 0 to 1, plus alpha.
/// </summary>
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(Color color)
    {
        float max = Math.Max(color.r, Math.Max(color.g, color.b));
        float delta = max - Math.Min(color.r, Math.Min(color.g, color.b));
        h = 0;
        if (delta > 0)
        {
            if (max == color.r)
            {
                h = (color.g - color.b) / delta;
            }
            else if (max == color.g)
            {
                h = 2 + (color.b - color.r) / delta;
            }
            else
            {
                h = 4 + (color.r - color.g) / delta;
            }
            // Scales sectors to 0–1 and wraps negatives: red max with blue over green gives h =
            // -1, which becomes 5/6.
            h = (h / 6 + 1) % 1;
        }
        s = max > 0 ? delta / max : 0;
        b = max;
        a = color.a;
    }

    public Color ToColor()
    {
        // Drops the whole part, so h = 1.25 is treated as 0.25.
        float hue = (h - (float)Math.Floor(h)) * 6;
        int sector = (int)hue;
        float f = hue - sector;
        float p = b * (1 - s);
        float q = b * (1 - s * f);
        float t = b * (1 - s * (1 - f));
        switch (sector)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
