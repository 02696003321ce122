/*
 * Sets up the results screen when it starts. One button is shown but disabled and faded, the
 * alternate button is hidden, and the canvas's three profiling result panels (success,
 * optimization error, plugin error) are hidden. Output then swaps the two buttons.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.SceneManagement;
using System.Security.AccessControl;

public class OutputScreen : MonoBehaviour
{
    public GameObject theButton;
    public GameObject theNewButton;
    public GameObject theCanvas;
    // Start is called before the first frame update
    void Start()
    {
        theButton.GetComponent<Button>().interactable = false;
        // Alpha 30 of 255 makes the disabled button look faint.
        theButton.GetComponent<Image>().color = new Color32(255,255,255,30);
        theButton.SetActive(true);
        theNewButton.SetActive(false);
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingSuccess.SetActive(false);
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingOptiError.SetActive(false);
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingPluginError.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Output()
    {
      theButton.SetActive(false);
      theNewButton.SetActive(true);
    }
}
