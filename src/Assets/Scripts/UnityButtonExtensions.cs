using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Extension methods for <see cref="Button"/>.
/// </summary>
public static class UnityButtonExtensions
{
    /// <summary>
    ///     Adds an <see cref="UnityAction"/> with no arguments to the <see cref="Button.onClick"/> <see cref="UnityEvent"/>.
    /// </summary>
    public static void AddOnClickListener(this Button btn, UnityAction action)
    {
        // A null button or action is ignored without error.
        if (btn != null && action != null)
        {
            btn.onClick.AddListener(action);
        }
    }

    /// <summary>
    /// Removes all <see cref="UnityAction"/> listeners from the <see cref="Button.onClick"/> <see cref="UnityEvent"/>.
    /// </summary>
    public static void RemoveOnClickListeners(this Button btn)
    {
        if (btn != null)
        {
            // RemoveAllListeners removes only listeners added from script, not those set in the
            // Inspector.
            btn.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Gets the <see cref="Button"/>'s text.
    /// </summary>
    public static string GetText(this Button btn)
    {
        if (btn == null)
        {
            return "";
        }

        // Only TextMeshProUGUI components on the button or its active children are found. A button
        // without one returns an empty string.
        var textComponent = btn.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        if (textComponent != null && !string.IsNullOrEmpty(textComponent.text))
        {
            return textComponent.text;
        }

        return "";
    }

    /// <summary>
    /// Sets the <see cref="Button"/>'s text.
    /// </summary>
    public static void SetText(this Button btn, string message)
    {
        if (btn == null)
        {
            return;
        }

        // Does nothing if no TextMeshProUGUI is found.
        var textComponent = btn.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        if (textComponent != null)
        {
            textComponent.SetText(message);
        }
    }
}
