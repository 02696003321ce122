/*
 * Disables and dims a button on start. CameraWait starts a coroutine that waits one second of
 * scaled game time and then re-enables the button in opaque blue.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ProfilingButton : MonoBehaviour
{
    public GameObject theButton;
    // Start is called before the first frame update
    void Start()
    {
        theButton.GetComponent<Button>().interactable = false;
        theButton.GetComponent<Image>().color = new Color32(255,255,255,30);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void CameraWait()
    {
        StartCoroutine(CameraWaitCoRoutine());
    }
    
    public IEnumerator CameraWaitCoRoutine()
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 stops the button from ever
        // becoming active.
        yield return new WaitForSeconds(1f);
        CameraWaitComplete();
    }

    public void CameraWaitComplete()
    {
        theButton.GetComponent<Image>().color = new Color32(5,140,221,255);
        theButton.GetComponent<Button>().interactable = true;
    }
}
