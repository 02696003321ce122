using UnityEngine;

public class DownloadAssets : MonoBehaviour
{
    public void DownloadThings(GameObject ProjectLocationPanel)
    {
    }
}
