using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NeedHelpSubmitClick : MonoBehaviour
{
    // Path to the text file (Notepad file) where the name and email will be stored
    [SerializeField] private string filePath = "C:\\Users\\sampleuser\\OneDrive\\Documents\\UserResponses.txt";

    public GameObject NameInputPrefab;
    public GameObject EmailInputPrefab;
    public GameObject NotesInputPrefab;
    public Button SubmitButton;

    private TMP_InputField NameInputField;
    private TMP_InputField EmailInputField;
    private TMP_InputField NotesInputField;

    /// <summary>
    /// Each prefab must carry a TMP_InputField, or RecordDetails throws on null.
    /// </summary>
    void Start()
    {
        // Initialize input fields
        NameInputField = NameInputPrefab.GetComponent<TMP_InputField>();
        EmailInputField = EmailInputPrefab.GetComponent<TMP_InputField>();
        NotesInputField = NotesInputPrefab.GetComponent<TMP_InputField>();
        // Add listener to the button click event
        SubmitButton.onClick.AddListener(RecordDetails);
    }

    // Method to record user's name and email
    void RecordDetails()
    {
        // Get text from input fields
        string name = NameInputField.text;
        string email = EmailInputField.text;
        string notes = NotesInputField.text;

        // Check if name and email are not empty
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email))
        {
            // Notes may be empty; a missing name or email saves nothing.
            Debug.Log("Name or Email field is empty.");
            return;
        }

        // Each entry ends with a --- line; name "A", email "b" and no notes give "Name: A\nEmail:
        // b\nNotes: \n---\n".
        string userInfo = "Name: " + name + "\nEmail: " + email + "\nNotes: " + notes + "\n---\n";
        // AppendAllText creates the file if needed but not its folders; any failure is only
        // logged.
        try
        {
            // Append user info to the file
            File.AppendAllText(filePath, userInfo);
            Debug.Log("User details saved successfully.");
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to write to file: " + e.Message);
        }
    }
}
