using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// This script updates the user credits text in the account UI.
/// </summary>
public class CreditsUpdater : MonoBehaviour
{
    // Backing field to keep a log of updates for reference
    private Dictionary<string, UseLogEntry> creditsActivity;

    // Text label to update credit balance value
    [SerializeField] TextMeshProUGUI creditsText;

    [Header("Does it update every few seconds?")]
    [SerializeField] private bool isLiveUpdating;
    [SerializeField] private float updateUIFrequency = 10;

    [SerializeField] private VerticalLayoutGroup activityGroup;

    // what should display for each row
    private string buyCreditsText = " Credits purchased.";
    private string spentCreditsText = " Credits spent.";
    [SerializeField] private string noActivityMesssage = " No activity found.";

    [Header("individual line of activity UI prefab")]
    [SerializeField] private GameObject moduleCreditActivity;

    private float updateUITimer;

    public GameObject theCanvas;
    public GameObject theManager;
    public bool WaitForResponse;

    // Start is called before the first frame update
    void Start()
    {
        // Clear Activity
        foreach (Transform child in activityGroup.transform)
        {
            // Any design-time rows are removed before the first fetch.
            Destroy(child.gameObject);
        }

        // Run Once
        StartCoroutine(GetUserCreditsFromServer());
    }

    /// <summary>
    /// Requests the user's credits from the server and updates the UI with the result.
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetUserCreditsFromServer()
    {
        // Any scene other than ProjectScanner falls back to StageScannerCanvas.
        if (SceneManager.GetActiveScene().name == "ProjectScanner")
        {
            theCanvas = GameObject.Find("ProjectScannerCanvas");
        }
        else
        {
            theCanvas = GameObject.Find("StageScannerCanvas");
        }

        // If the canvas lacks WhereToGoBackToProjectScanner, GetComponent returns null, the access
        // throws, and the catch uses WhereToGoBackTo instead.
        try
        {
            theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        }
        catch
        {
            theManager = theCanvas.GetComponent<WhereToGoBackTo>().theManager;
        }

        Debug.Log("GetUserCredits");
        // The request is awaited so creditApiReturn holds this call's result when it is read.
        yield return StartCoroutine(theManager.GetComponent<ApiSystem>().GetUserCredits());
        string returnedJson = theManager.GetComponent<ApiSystem>().creditApiReturn;
        UpdateCreditsUI(returnedJson);
    }



    /// <summary>
    /// sends the request back to the server every few seconds
    /// </summary>
    void Update()
    {
        if (isLiveUpdating == true)
        {
            updateUITimer += Time.deltaTime;

            // With the default of 10, a request starts about every 10 seconds. The timer resets to
            // 0, so overshoot is dropped, and a new request starts even if the previous one has
            // not returned.
            if (updateUITimer >= updateUIFrequency)
            {
                StartCoroutine(GetUserCreditsFromServer());
                updateUITimer = 0;
            }

            

        }
    }

    /// <summary>
    /// Helper Function taking all the data passed back to the class and runs it through the JSON api
    /// For easy splitting up and formatting. This then gets passed to UI of the program.
    /// </summary>
    /// <param name="jsonFromAPI"></param>
    public void UpdateCreditsUI(string jsonFromAPI)
    {
        int currentCredits;
        Dictionary<string, UseLogEntry> useLog;


        // Deletes the previous data
        foreach (Transform child in activityGroup.transform)
        {
            // Destroy takes effect at the end of the frame, so old and new rows coexist briefly.
            Destroy(child.gameObject);
        }

        // For timing issues. When switching between UIs, no previous data on the page.
        if(jsonFromAPI == "")
        {
            // Clear Credits
            creditsText.text = "0";

            // Add journey
            GameObject spawnedItemObj = Instantiate(moduleCreditActivity, activityGroup.transform);

            // The prefab must contain TextItems with children named Date, Value and Details, or
            // Find returns null and the next lookups throw.
            Transform foundItem = spawnedItemObj.transform.Find("TextItems");


            // Date
            TextMeshProUGUI createdDate = foundItem.Find("Date").GetComponent<TextMeshProUGUI>();

            // Project Name
            TextMeshProUGUI createdProjectName = foundItem.Find("Value").GetComponent<TextMeshProUGUI>();

            // Profile Flow
            TextMeshProUGUI createdDetailsEntry = foundItem.Find("Details").GetComponent<TextMeshProUGUI>();

            createdDate.text = "";
            createdProjectName.text = "";
            createdDetailsEntry.text = noActivityMesssage;

        } else
        {

            // Deserialize the JSON using Newtonsoft
            ApiResponse jsonData = JsonConvert.DeserializeObject<ApiResponse>(jsonFromAPI);

            // Extract the desired values
            currentCredits = jsonData.CurrentCredits;
            // A response without UseLog leaves this null, and the loop below throws.
            useLog = jsonData.UseLog;

            // credits indicator update in UI
            creditsText.text = currentCredits.ToString();

            // In case there are a lot of activities
            activityGroup.childForceExpandHeight = false;

            // Loop through all usage history and create a new row for each
            foreach (var kvp in useLog)
            {

                GameObject spawnedItemObj = Instantiate(moduleCreditActivity, activityGroup.transform);

                Transform foundItem = spawnedItemObj.transform.Find("TextItems");

                // Date
                TextMeshProUGUI createdDate = foundItem.Find("Date").GetComponent<TextMeshProUGUI>();
                createdDate.text = kvp.Key;

                // Project Name
                TextMeshProUGUI createdProjectName = foundItem.Find("Value").GetComponent<TextMeshProUGUI>();
                createdProjectName.text = kvp.Value.ProjectName;

                // Profile Flow
                TextMeshProUGUI createdDetailsEntry = foundItem.Find("Details").GetComponent<TextMeshProUGUI>();

                string thePreformattedText = "";
                // string.Join throws on a null ProcessFlow; such entries show ProjectName under
                // Details and leave Value blank.
                try
                {
                    thePreformattedText = string.Join(", ", kvp.Value.ProcessFlow);
                } catch
                { 
                    thePreformattedText = kvp.Value.ProjectName;
                    createdProjectName.text = "";
                }
                createdDetailsEntry.text = thePreformattedText; 
            }
        }
    }
}
