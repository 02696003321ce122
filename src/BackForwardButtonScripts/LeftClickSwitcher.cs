/*
 * On a left click, shows NewPrefab and hides OriginalPrefab, moving to the next panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class LeftClickSwitcher : MonoBehaviour, IPointerClickHandler
{
    public GameObject OriginalPrefab;
    public GameObject NewPrefab;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks arrive through the EventSystem via IPointerClickHandler; right and middle clicks
        // are ignored.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            Next();
        }
    }

    void Next()
    {
        NewPrefab.SetActive(true);
        OriginalPrefab.SetActive(false);
    }
}
