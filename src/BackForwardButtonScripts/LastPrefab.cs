/*
 * When this object's Button is clicked, hides CurrentPrefab and then shows OriginalPrefab, giving
 * a one-step back action.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LastPrefab : MonoBehaviour
{
    public GameObject OriginalPrefab;
    public GameObject CurrentPrefab;
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(Back);
    }

    void Back()
    {
        CurrentPrefab.SetActive(false);
        OriginalPrefab.SetActive(true);
    }
}
