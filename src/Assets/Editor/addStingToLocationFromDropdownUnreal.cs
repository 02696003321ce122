using TMPro;
using UnityEngine;

public class addStingToLocationFromDropdownUnreal : MonoBehaviour
{
    public GameObject theField;
    public TMP_Dropdown theDropdown;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Method to handle dropdown value changes
    public void OnThisDropdownChanged()
    {
        // This is to catch when the user is not playing in scenerio and just directly
        // Puts the location in
        TMP_InputField theUnrealInput = theField.GetComponent<TMP_InputField>();
        theUnrealInput.text = theDropdown.options[theDropdown.value].text;
        if (theUnrealInput.text == "Select Location Manually")
        {
            gameObject.GetComponent<OpenUnrealLocation>().theClick(theField);
        }
    }

    void Update()
    {
    }
}
