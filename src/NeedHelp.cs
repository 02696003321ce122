/*
 * When this object's Button is clicked, shows NeedHelpPrefab and hides OriginalPrefab, switching
 * to the help panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NeedHelp : MonoBehaviour
{
    public GameObject OriginalPrefab;
    public GameObject NeedHelpPrefab;
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(Back);
    }

    void Back()
    {
        NeedHelpPrefab.SetActive(true);
        OriginalPrefab.SetActive(false);
    }
}
