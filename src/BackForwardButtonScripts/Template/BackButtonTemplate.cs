/*
 * When this object's Button is clicked, hides CurrentPrefab and shows LastPrefab, returning to the
 * previous panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BackButtonTemplate : MonoBehaviour
{
    public GameObject LastPrefab;
    public GameObject CurrentPrefab;
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(Back);
    }

    void Back()
    {
        CurrentPrefab.SetActive(false);
        LastPrefab.SetActive(true);
    }
}
