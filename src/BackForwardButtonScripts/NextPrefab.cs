/*
 * When this object's Button is clicked, shows NewPrefab and then hides OriginalPrefab, moving one
 * panel forward.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class NextPrefab : MonoBehaviour
{
    public GameObject OriginalPrefab;
    public GameObject NewPrefab;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(Next);
    }

    void Next()
    {
        NewPrefab.SetActive(true);
        OriginalPrefab.SetActive(false);
    }
}
