using UnityEngine;

public static class Utilities
{
    public static float TimeNow(float? now = null)
    {
        return now ?? Time.time;
    }
}
