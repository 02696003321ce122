using System.Collections.Generic;
using UnityEngine;

public class GetAllTheProfilesAvalable : MonoBehaviour
{
    public GameObject noProfiles;
    public Dictionary<string, (string, string, string)> optionToIdMap = new Dictionary<string, (string, string, string)>();

    public void GettingTheProfiles()
    {
    }
}
