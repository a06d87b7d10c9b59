/*
 * Adds GetActive to GameObject, which is false when it or any parent is inactive.
 */
using UnityEngine;

public static class GameObjectExtensions  {
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
