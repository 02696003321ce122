using TMPro;
using UnityEngine;

public class addStingToLocationFromDropdownProject : MonoBehaviour
{
    public GameObject theField;
    public TMP_Dropdown theDropdown;
    public GameObject projectLocation;

    void Start()
    {
    }

    // Method to handle dropdown value changes
    public void OnThisDropdownChanged()
    {
        // This is to catch when the user is not playing in scenerio and just directly
        // Puts the location in
        TMP_InputField theUnrealInput = theField.GetComponent<TMP_InputField>();
        if (theDropdown.options[theDropdown.value].text == "Select Location Manually")
        {
            gameObject.GetComponent<OpenUnrealLocation>().theClick(theField);
        }
        else
        {
            var theUnrealList = projectLocation.GetComponent<FolderSearch>().uprojectFullList;
            foreach (var theUeProject in theUnrealList)
            {
                if (theUeProject.EndsWith(theDropdown.options[theDropdown.value].text))
                {
                    theUnrealInput.text = theUeProject;
                }
            }
        }
    }

    void Update()
    {
    }
}
