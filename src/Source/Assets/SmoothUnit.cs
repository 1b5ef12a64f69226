/*
 * Keeps a sliding window of the last rate values and returns their average, or 0 before any value
 * is added; the type argument is not stored.
 */
using System.Collections.Generic;
using System.Linq;

// The mean of the last values added.
public class SmoothUnit
{
    public enum SmoothUnitType
    {
        Float
    }

    private readonly int rate;
    private readonly List<float> values = new List<float>();

    public SmoothUnit(SmoothUnitType type, int rate)
    {
        this.rate = rate;
    }

    public void Add(float value)
    {
        values.Add(value);
        // A rate of zero or less still keeps the newest value.
        while (values.Count > 1 && values.Count > rate)
        {
            values.RemoveAt(0);
        }
    }

    public float GetSmoothFloat()
    {
        return values.Count == 0 ? 0 : values.Average();
    }
}
