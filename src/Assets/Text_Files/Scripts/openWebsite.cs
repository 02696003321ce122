using UnityEngine;

public class openWebsite : MonoBehaviour
{
    public GameObject theCanvas;
    GameObject theManager;

    [Header("True for use with ProjectScanner, False for StageScanner")]
    [SerializeField] bool isProjectScanner = true;

    void Start()
    {
        if (isProjectScanner)
        {
            theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        }
        else
        {
            theManager = theCanvas.GetComponent<WhereToGoBackTo>().theManager;
        }
    }

    void Update()
    {
        
    }

    public void OpenURL()
    {
        if (isProjectScanner)
        {
            theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        }
        Application.OpenURL(theManager.GetComponent<ApiSystem>().url);
    }
}
