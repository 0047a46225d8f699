using UnityEngine;

public static class MathUtil
{
    public static float GetDistance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(a, b);
    }

    /// <summary>
    /// Direction from origin to pointer in degrees: 0 is up, clockwise, 0 to 360 (90 is right).
    /// </summary>
    public static float GetDegreeBetweenTwoPoint(Vector3 pointer, Vector3 origin)
    {
        float degree = Mathf.Atan2(pointer.x - origin.x, pointer.y - origin.y) * 180f / Mathf.PI;
        if (degree < 0)
            degree += 360f;
        return degree;
    }

    /// <summary>
    /// True when min &lt;= value &lt;= max.
    /// </summary>
    public static bool IsRange(float min, float max, float value)
    {
        return value >= min && value <= max;
    }
}
