using System.Collections;
using System.IO;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// On the location panel: leaving it, downloads the platform's profiler package into Profiler/ when the
// platform says that a newer one is there, and shows it on the Download screen.
public class DownloadAssets : MonoBehaviour
{
    public GameObject theCanvas;
    public GameObject DownloadSystem;

    public void DownloadThings(GameObject ProjectLocationPanel)
    {
        // The location panel closes: the download runs on the Manager, which stays.
        ApiSystem apiSystem = GameObject.Find("Manager").GetComponent<ApiSystem>();
        apiSystem.StartCoroutine(DownloadThingsCoRoutine(apiSystem));
        ProjectLocationPanel.SetActive(false);
    }

    IEnumerator DownloadThingsCoRoutine(ApiSystem apiSystem)
    {
        ApiCall apiCall = theCanvas.GetComponent<ApiCall>();
        apiCall.theDownloadBar.GetComponent<Slider>().value = 0;
        apiCall.thePrecent.GetComponent<TMP_Text>().text = "0%";
        apiCall.header.GetComponent<TMP_Text>().text = "Checking for the Profiler";

        yield return apiSystem.StartCoroutine(apiSystem.DownloadProfiler(apiSystem.unrealLocation));
        if (!apiSystem.doneCheckingDownloadProfiler)
        {
            apiCall.header.GetComponent<TMP_Text>().text = "Profiler Not Available";
            yield break;
        }

        if (!apiSystem.installed)
        {
            apiCall.header.GetComponent<TMP_Text>().text = "Downloading the Profiler";
            string query = "?user_id=" + apiSystem.userID + "&one_time_token=" + UnityWebRequest.EscapeURL(apiSystem.oneTimeLogin);
            string profilerUrl = apiSystem.apiURL + "/apps/unreal-engine-profiler/";
            string packageName;
            using (UnityWebRequest www = UnityWebRequest.Get(profilerUrl + "package" + query))
            {
                yield return www.SendWebRequest();
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(www.error);
                    apiCall.header.GetComponent<TMP_Text>().text = "Profiler Not Available";
                    yield break;
                }
                packageName = JsonConvert.DeserializeObject<string>(www.downloadHandler.text);
            }

            string profilerDirectory = Path.Join(Application.persistentDataPath, "Profiler");
            Directory.CreateDirectory(profilerDirectory);
            yield return apiSystem.StartCoroutine(apiSystem.UpdateDownloader(profilerUrl + "download/" + packageName + query));
            if (!File.Exists(Path.Join(profilerDirectory, packageName)))
            {
                apiCall.header.GetComponent<TMP_Text>().text = "Download Failed";
                yield break;
            }
            // The older package goes, so that the new one is the one read and unpacked.
            foreach (string older in Directory.GetDirectories(profilerDirectory))
            {
                Directory.Delete(older, true);
            }
            foreach (string older in Directory.GetFiles(profilerDirectory, "*.zip"))
            {
                if (Path.GetFileName(older) != packageName)
                {
                    File.Delete(older);
                }
            }
            File.WriteAllText(Path.Join(profilerDirectory, "FULL_DOWNLOAD.txt"), packageName);
        }

        apiCall.header.GetComponent<TMP_Text>().text = "Profiler Ready";
        apiCall.thePrecent.GetComponent<TMP_Text>().text = "100%";
        apiCall.theDownloadBar.GetComponent<Slider>().value = 1;
        DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData = true;
    }
}
