/*
 * Null-tolerant helpers: SetActive does nothing for a null component, and IsActive then reports
 * false.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static void SetActive(this Component component, bool isActive)
    {
        if (component != null)
        {
            component.gameObject.SetActive(isActive);
        }
    }

    public static bool IsActive(this Component component)
    {
        // Reads activeSelf, so a parent being inactive is ignored.
        return component != null && component.gameObject != null && component.gameObject.activeSelf;
    }
}
