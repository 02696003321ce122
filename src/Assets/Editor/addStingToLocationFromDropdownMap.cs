using TMPro;
using UnityEngine;

public class addStingToLocationFromDropdownMap : MonoBehaviour
{
    public GameObject theField;
    public TMP_Dropdown theDropdown;
    public GameObject mapLocation;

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
            var theUnrealList = mapLocation.GetComponent<FolderSearch>().umapFullList;
            foreach (var theUeProject in theUnrealList)
            {
                Debug.Log(theUeProject);

                Debug.Log("The dropdown text");

                Debug.Log(theDropdown.options[theDropdown.value].text);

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
