/*
 * Parses hex colour text into a Unity colour by first turning every accepted form into one
 * 0xAARRGGBB integer.
 */
using System.Globalization;
using UnityEngine;

public class ColorUtil
{
    /// <summary>
    /// "#RRGGBB", "#RRGGBBAA" or "0xAARRGGBB" to a colour.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        uint argb;
        if (hex.StartsWith("0x"))
        {
            argb = uint.Parse(hex.Substring(2), NumberStyles.HexNumber);
        }
        else
        {
            string rgba = hex.TrimStart('#');
            uint v = uint.Parse(rgba, NumberStyles.HexNumber);
            // Eight digits move the trailing alpha byte to the top, so 0x11223344 becomes
            // 0x44112233; six digits get alpha 0xFF.
            argb = rgba.Length == 8 ? (v >> 8) | (v << 24) : v | 0xFF000000;
        }
        return new Color(((argb >> 16) & 0xFF) / 255f, ((argb >> 8) & 0xFF) / 255f, (argb & 0xFF) / 255f, ((argb >> 24) & 0xFF) / 255f);
    }
}
