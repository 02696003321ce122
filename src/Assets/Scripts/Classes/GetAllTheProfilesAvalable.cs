using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

// On the Output screen: lists the stage profiles of the user's company that the project may be compared against.
public class GetAllTheProfilesAvalable : MonoBehaviour
{
    public GameObject noProfiles;
    public Dictionary<string, (string, string, string)> optionToIdMap = new Dictionary<string, (string, string, string)>();

    public void GettingTheProfiles()
    {
        StartCoroutine(GettingTheProfilesCoRoutine());
    }

    IEnumerator GettingTheProfilesCoRoutine()
    {
        ApiSystem apiSystem = GameObject.Find("Manager").GetComponent<ApiSystem>();
        TMP_Dropdown theDropdown = GetComponentInChildren<TMP_Dropdown>(true);
        noProfiles.SetActive(false);

        string url = apiSystem.apiURL + "/apps/unreal-engine-profiler/profiles?user_id=" + apiSystem.userID + "&one_time_token=" + UnityWebRequest.EscapeURL(apiSystem.oneTimeLogin);
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
                noProfiles.GetComponent<TMP_Text>().text = "Could Not Get The Stage Profiles";
                noProfiles.SetActive(true);
                yield break;
            }

            List<StageProfile> profiles = JsonConvert.DeserializeObject<List<StageProfile>>(www.downloadHandler.text);
            List<string> options = new List<string> { "Company Name - Location - Stage" };
            optionToIdMap.Clear();
            foreach (StageProfile profile in profiles)
            {
                string option = profile.company_name + " - " + profile.location + " - " + profile.stage_name;
                options.Add(option);
                optionToIdMap[option] = (profile.company_id.ToString(), profile.location_id.ToString(), profile.stage_id.ToString());
            }
            theDropdown.ClearOptions();
            theDropdown.AddOptions(options);

            if (profiles.Count == 0)
            {
                noProfiles.GetComponent<TMP_Text>().text = "No Stage Profiles Found";
                noProfiles.SetActive(true);
                yield break;
            }
            theDropdown.interactable = true;
        }
    }

    public class StageProfile
    {
        public int company_id;
        public string company_name;
        public int location_id;
        public string location;
        public int stage_id;
        public string stage_name;
    }
}
