/*
 * Checks three setup paths typed by the user: a project file, an engine install folder and a map
 * file. The next download button appears only once all three pass. OnEnable resets the fields to
 * placeholder text and shows a dimmed, non-interactive button. Listeners on each field raise an
 * edited flag, and once any flag is set, Update runs ValidateInputs on every frame. Each run
 * either swaps in the second button or shows one combined error sentence.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SimpleFileBrowser;

public class ProjectLocation : MonoBehaviour
{
    public TMP_InputField ProjectLocationField;
    public TMP_InputField UnrealLocationField;
    public TMP_InputField MapLocationField;
    public GameObject DownloadButton;
    public GameObject NewDownloadButton;
    public GameObject theErrorWords;
    GameObject theManager;
    public GameObject theCanvas;
    /// <summary>
    /// These flags are set by the field listeners and never cleared in this class, so after the
    /// first edit validation runs on every frame.
    /// </summary>
    bool projectLocationEdited = false;
    bool unrealLocationEdited = false;
    bool mapLocationEdited = false;

    void Start()
    {
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
    }

    void OnEnable()
    {
        ProjectLocationField.GetComponent<TMP_InputField>().text = ".uproject";
        MapLocationField.GetComponent<TMP_InputField>().text = ".umap";
        UnrealLocationField.GetComponent<TMP_InputField>().text = "location";

        // Deactivate and disable the DownloadButton
        DownloadButton.GetComponent<Button>().interactable = false;
        // An alpha of 30 out of 255 draws the placeholder button faintly, matching its
        // non-interactable state.
        DownloadButton.GetComponent<Image>().color = new Color32(255, 255, 255, 30);
        DownloadButton.SetActive(true);
        NewDownloadButton.SetActive(false);

        // Deactivate the theErrorWords gameObject
        theErrorWords.SetActive(false);

        // The listeners are added after the placeholder text is written, so those writes do not
        // trip the flags registered in this call.
        ProjectLocationField.onValueChanged.AddListener(delegate
        {
            projectLocationEdited = true;
        });

        UnrealLocationField.onValueChanged.AddListener(delegate
        {
            unrealLocationEdited = true;
        });

        MapLocationField.onValueChanged.AddListener(delegate
        {
            mapLocationEdited = true;
        });
    }

    void Update()
    {
        if (projectLocationEdited || unrealLocationEdited || mapLocationEdited)
        {
            ValidateInputs();
        }
    }

    void ValidateInputs()
    {
        string projectLocation = ProjectLocationField.text;
        // Backslashes become forward slashes only for the engine path; the project and map paths
        // are checked as typed.
        string unrealLocation = UnrealLocationField.text.Replace("\\", "/");
        string mapLocation = MapLocationField.text;

        // A bare extension counts as invalid, so the placeholder ".uproject" fails while
        // "Game.uproject" passes.
        bool isProjectValid = projectLocation.EndsWith(".uproject") && !projectLocation.Equals(".uproject");
        // An empty path would make Path.Combine return the relative "Engine", resolved against the
        // working directory, so the empty-string check rejects it whatever that folder holds.
        bool isUnrealValid =  Directory.Exists(Path.Combine(unrealLocation, "Engine")) && unrealLocation != "";
        bool isMapValid = mapLocation.EndsWith(".umap") && !mapLocation.Equals(".umap"); ;

        if (isProjectValid && isUnrealValid && isMapValid)
        {
            DownloadButton.SetActive(false);
            NewDownloadButton.SetActive(true);
            theErrorWords.gameObject.SetActive(false);
        }
        else
        {
            string errorMessage = "";
            int errorCount = 0;
            // Names are appended in the fixed order Unreal, Project, Map, joined by " and ". For
            // example, a bad engine path and a bad map path give "Unreal and Map Locations are not
            // valid."
            if (!isUnrealValid)
            {
                if (errorCount > 0)
                {
                    errorMessage += " and ";
                }
                errorMessage += "Unreal";
                errorCount++;
            }
            if (!isProjectValid)
            {
                if (errorCount > 0)
                {
                    errorMessage += " and ";
                }
                errorMessage += "Project";
                errorCount++;
            }
            if (!isMapValid)
            {
                if (errorCount > 0)
                {
                    errorMessage += " and ";
                }
                errorMessage += "Map";
                errorCount++;
            }

            if (errorCount > 0)
            {
                // The wording follows the count: one failure gives "Location is", two or three
                // give "Locations are". The buttons are left as they are on this branch.
                errorMessage += errorCount > 1 ? " Locations" : " Location";
                errorMessage += errorCount > 1 ? " are" : " is";
                errorMessage += " not valid.";
                theErrorWords.GetComponent<TMP_Text>().text = errorMessage;
                theErrorWords.gameObject.SetActive(true);
            }
            else
            {
                DownloadButton.SetActive(false);
                NewDownloadButton.SetActive(true);
                theErrorWords.gameObject.SetActive(false);
            }
        }
    }
}
