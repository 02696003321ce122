using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// One row of the Upload screen per folder of persistentDataPath/projects: sends the project's chosen assets
// to the platform, follows their processing and downloads the results.
public class UploadDownloadAssetSystem : MonoBehaviour
{
    public string projectDir;
    public List<string> listOfFilesToDoWorkOn;
    public GameObject downloadActive;
    public GameObject projectName;
    public GameObject progressBar;
    public GameObject precentage;
    public List<List<OptimizationOutputDoNext.AssetInfo>> theAssets = new List<List<OptimizationOutputDoNext.AssetInfo>>();
    private List<Dictionary<string, string>> theIds = new List<Dictionary<string, string>>();

    public void MakeProjectSystem()
    {
        projectName.GetComponent<TMP_Text>().text = Path.GetFileName(projectDir);
        downloadActive.GetComponent<Button>().interactable = false;
        StartCoroutine(MakeProjectSystemCoRoutine());
    }

    IEnumerator MakeProjectSystemCoRoutine()
    {
        ApiSystem apiSystem = GameObject.Find("Manager").GetComponent<ApiSystem>();
        yield return StartCoroutine(apiSystem.GetCompanyCoroutine());

        // Each camera's choice becomes a project of the product named after the project's folder
        foreach (string file in listOfFilesToDoWorkOn)
        {
            List<OptimizationOutputDoNext.AssetInfo> assets = JsonConvert.DeserializeObject<List<OptimizationOutputDoNext.AssetInfo>>(File.ReadAllText(file));
            yield return StartCoroutine(apiSystem.MakeProjectAPICalls(file, apiSystem.userID, apiSystem.companyID, Path.GetFileName(projectDir), Path.GetFileNameWithoutExtension(file), apiSystem.oneTimeLogin, progressBar, precentage));
            List<Dictionary<string, string>> ids = apiSystem.GetIds();
            for (int i = 0; i < ids.Count; i++)
            {
                Dictionary<string, string> assetIds = new Dictionary<string, string>(ids[i]);
                assetIds["assetName"] = assets[i].actorName;
                assetIds["projectName"] = Path.GetFileNameWithoutExtension(file);
                theIds.Add(assetIds);
            }
        }
        progressBar.GetComponent<Slider>().value = 1;
        precentage.GetComponent<TMP_Text>().text = "100%";

        // Wait until every asset's processing returned
        foreach (Dictionary<string, string> assetIds in theIds)
        {
            while (true)
            {
                yield return StartCoroutine(apiSystem.CheckProjectProgressCoroutine(apiSystem.userID, int.Parse(assetIds["assetID"]), apiSystem.oneTimeLogin));
                if (apiSystem.CheckProjectProgressCoroutineReturn == "true")
                {
                    break;
                }
                yield return new WaitForSeconds(5);
            }
        }
        downloadActive.SetActive(true);
        downloadActive.GetComponent<Button>().interactable = true;
    }

    public void Download()
    {
        StartCoroutine(DownloadCoRoutine());
    }

    IEnumerator DownloadCoRoutine()
    {
        ApiSystem apiSystem = GameObject.Find("Manager").GetComponent<ApiSystem>();
        string companyName = null;
        yield return StartCoroutine(apiSystem.GetCompanyName(apiSystem.userID, apiSystem.companyID, apiSystem.oneTimeLogin, name => companyName = name));

        string productName = Path.GetFileName(projectDir);
        Dictionary<string, ProjectData> projectData = new Dictionary<string, ProjectData>();
        foreach (Dictionary<string, string> assetIds in theIds)
        {
            string localPath = Path.Combine(Application.persistentDataPath, "DOWNLOADS", productName, assetIds["assetName"]);
            Directory.CreateDirectory(localPath);
            apiSystem.DownloadAsset(companyName, int.Parse(apiSystem.companyID), productName, int.Parse(assetIds["productID"]), assetIds["projectName"], int.Parse(assetIds["projectID"]),
                assetIds["assetName"], int.Parse(assetIds["assetID"]), int.Parse(apiSystem.userID), 1, localPath);
            projectData[assetIds["assetName"]] = new ProjectData
            {
                productID = assetIds["productID"],
                projectID = assetIds["projectID"],
                assetID = assetIds["assetID"],
                lodID = assetIds["lodID"],
                downloadLocation = localPath
            };
        }

        // The reprofile data that ApiSystem.ProjectSuccessClick reports
        string reprofileFolder = Path.Combine(Application.persistentDataPath, "REPROFILE", productName);
        Directory.CreateDirectory(reprofileFolder);
        File.WriteAllText(Path.Combine(reprofileFolder, productName + ".json"), JsonConvert.SerializeObject(projectData));
        apiSystem.reprofileDataLocation = reprofileFolder;
    }

    public class ProjectData
    {
        public string productID;
        public string projectID;
        public string assetID;
        public string lodID;
        public string downloadLocation;
    }
}
