/*
 * Turns a text spec such as "ease-in 2" into an Interpolator that maps progress t to an eased
 * value. InterpolatorFactory.Get splits the spec on spaces, reads the first word as the curve kind
 * and the second as a float parameter, then builds one of four interpolator classes, each keeping
 * that parameter as its only state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;


public class ThemeUtils
{
}

public class InterpolatorFactory
{
    private static readonly char[] SPLIT_CHARS = { ' ' };

    public const string EASE_IN = "ease-in";
    public const string EASE_OUT = "ease-out";
    public const string EASE_IN_OUT = "ease-in-out";
    public const string SIN = "sin";

    static Dictionary<string, Interpolator> sDict = new Dictionary<string, Interpolator>();

    /// <summary>
    /// Returns null for null or empty input and for an unknown first word; an entry already in
    /// sDict is returned before any parsing.
    /// </summary>
    public static Interpolator Get(string str)
    {
        if (str == null || str.Length <= 0)
        {
            return null;
        }

        Interpolator res = null;
        sDict.TryGetValue(str, out res);
        if (res != null) return res;

        string[] values = str.Split(SPLIT_CHARS);
        if(values.Length <= 0)
        {
            return null;
        }

        // Stays 0 when the second word is absent or unparsable, so "sin" alone yields zero periods
        // and a constant 0.
        float m = 0;//mPower or mPeriods
        if (values.Length > 1)
        {
            float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m);
        }

        switch (values[0])
        {
            case SIN:
                res = new SinInterpolator(m);
                break;
            case EASE_IN:
                res = new EaseInInterpolator(m);
                break;
            case EASE_OUT:
                res = new EaseOutInterpolator(m);
                break;
            case EASE_IN_OUT:
                res = new EaseInOutInterpolator(m);
                break;
            default:
                break;
        }
        return res;
    }

}

class SinInterpolator : Interpolator
{
    private float mPeriods = 0;
    public SinInterpolator(float periods)
    {
        this.mPeriods = periods;
    }

    public float Interpolate(float t)
    {
        return (float)Math.Sin(2.0f * Mathf.PI * t * mPeriods);
    }
}

class EaseInInterpolator : Interpolator
{
    private float mPower = 0;
    public EaseInInterpolator(float power)
    {
        this.mPower = power;
    }

    public float Interpolate(float t)
    {
        return Mathf.Pow(t, mPower);
    }
}

class EaseOutInterpolator : Interpolator
{
    private float mPower = 0;
    public EaseOutInterpolator(float power)
    {
        this.mPower = power;
    }

    public float Interpolate(float t)
    {
        return 1.0f - Mathf.Pow(1.0f - t, mPower);
    }
}

class EaseInOutInterpolator : Interpolator
{
    private float mPower = 0;
    public EaseInOutInterpolator(float power)
    {
        this.mPower = power;
    }

    public float Interpolate(float t)
    {
        // Doubling lets each half use the 0..1 ease; at t = 0.25 with power 2, t becomes 0.5 and
        // the result is 0.25 * 0.5 = 0.125.
        t *= 2;
        if (t <= 1)
        {
            return Mathf.Pow(t, mPower) * 0.5f;
        }
        else
        {
            // Mirrors the first half: input 0.75 with power 2 gives t = 1.5 and (2 - 0.25) * 0.5 =
            // 0.875.
            return (2.0f - Mathf.Pow(2.0f - t, mPower)) * 0.5f;
        }
    }
}
