using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheckUserHasCards : MonoBehaviour
{
    private GameObject theManager;
    private GameObject theCanvas;

    public GameObject noCard;
    public GameObject noCardPlaceHolderWords;
    public GameObject hasCard;
    public GameObject hasCardParent;

    public GameObject theCreditCardButton;
    private bool isCoroutineRunning = false;
    private Coroutine myCoroutine;


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        hasCardParent.SetActive(false);
        noCard.SetActive(false);

        if (SceneManager.GetActiveScene().name == "ProjectScanner")
        {
            theCanvas = GameObject.Find("ProjectScannerCanvas");
        }
        else
        {
            theCanvas = GameObject.Find("StageScannerCanvas");
        }

        StartCoroutine(InitializeManager());
    }

    private IEnumerator InitializeManager()
    {
        while (theCanvas == null)
        {
            yield return null; // Wait until `theCanvas` is found
            if (SceneManager.GetActiveScene().name == "ProjectScanner")
            {
                theCanvas = GameObject.Find("ProjectScannerCanvas");
            }
            else
            {
                theCanvas = GameObject.Find("StageScannerCanvas");
            }
        }

        // Wait until `theCanvas` has a valid `theManager`
        while (theManager == null)
        {
            try
            {
                theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
            }
            catch
            {
                theManager = theCanvas.GetComponent<WhereToGoBackTo>().theManager;
            }

            yield return null; // Wait until `theManager` is valid
        }

        isCoroutineRunning = true;
        // Start the coroutine once `theManager` is set
        myCoroutine = StartCoroutine(ClickButtonCoroutine());
    }

    void OnDisable()
    {
        // Stop the coroutine when the object is disabled
        if (isCoroutineRunning)
        {
            StopCoroutine(myCoroutine);
            isCoroutineRunning = false;
        }
    }

    private IEnumerator ClickButtonCoroutine()
    {
        while (true)
        {
            yield return StartCoroutine(
                theManager.GetComponent<ApiSystem>().UserGetCreditCardInfo(noCard, noCardPlaceHolderWords, hasCard,
                    hasCardParent));
            // Wait for 10 seconds
            yield return new WaitForSeconds(10);
        }
    }

    public void UserClicksToUpdateBillingInfo()
    {
        theCreditCardButton.GetComponent<Button>().interactable = false;
        StartCoroutine(UserClicksToUpdateBillingInfoCoRoutine());
    }

    private IEnumerator UserClicksToUpdateBillingInfoCoRoutine()
    {
        yield return new WaitForEndOfFrame();

        Application.OpenURL("https://workflows.pricing.example/workflow/pricing");
        theCreditCardButton.GetComponent<Button>().interactable = true;
    }
}
