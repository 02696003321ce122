using System.Collections.Generic;
using UnityEngine;

public class UploadDownloadAssetSystem : MonoBehaviour
{
    public string projectDir;
    public List<string> listOfFilesToDoWorkOn;
    public GameObject downloadActive;
    public List<List<OptimizationOutputDoNext.AssetInfo>> theAssets = new List<List<OptimizationOutputDoNext.AssetInfo>>();

    public void MakeProjectSystem()
    {
    }

    public void Download()
    {
    }

    public class ProjectData
    {
    }
}
