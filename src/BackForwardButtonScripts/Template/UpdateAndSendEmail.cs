using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UpdateAndSendEmail : MonoBehaviour
{
    public GameObject theManager;
    public GameObject theCanvas;
    public GameObject reportButton;
    public GameObject wordHeader;
    public GameObject wordSubtext;

    // Start is called before the first frame update
    void Start()
    {

    }

    void OnEnable()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SendTheEmail()
    {
        // theManager is read again from the canvas's ApiCall on every click, replacing any
        // Inspector value.
        theManager = theCanvas.GetComponent<ApiCall>().theManager;
        theManager.GetComponent<ApiSystem>().ProjectSuccessClick(wordHeader, wordSubtext, reportButton);
    }
}
