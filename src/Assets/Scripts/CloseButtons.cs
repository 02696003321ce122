/*
 * Hides every listed panel when the linked close button is clicked, and drops the button's
 * listeners when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloseButtons : MonoBehaviour
{
    [Header("Panels to set inactive")]
    [SerializeField] private GameObject[] _closePanels;
    [SerializeField] private Button _closeButton;

    private void Awake()
    {
        _closeButton.AddOnClickListener(OnExitButtonClicked);
    }

    private void OnDestroy()
    {
        _closeButton.RemoveOnClickListeners();
    }

    private void OnExitButtonClicked()
    {
        // An empty array hides nothing.
        foreach(var gameObj in _closePanels)
        {
            gameObj.SetActive(false);
        }
    }
}
