/*
 * On a right click, shows NewPrefab and hides OriginalPrefab, moving to the next panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class RightClickSwitcher : MonoBehaviour, IPointerClickHandler
{
    public GameObject OriginalPrefab;
    public GameObject NewPrefab;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks arrive through the EventSystem via IPointerClickHandler; left and middle clicks
        // are ignored.
        if (eventData.button == PointerEventData.InputButton.Right)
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
