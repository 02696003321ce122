/*
 * Toggles one asset in PopulateAssetsToOptimize's not-to-add list, choosing add or remove by which
 * of two images is visible.
 */
using UnityEngine;


public class Checkbox : MonoBehaviour
{
    public GameObject Image1;
    public GameObject Image2;
    public GameObject SelectAssets;
    public GameObject moduleAssetSelection;

    void Start()
    {
        // Found by name at start, replacing any inspector value.
        SelectAssets = GameObject.Find("Select Assets - Screen06-1");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Button1()
    {
        var theAsset = moduleAssetSelection.GetComponent<theAssetInfo>().theAsset;

        // If neither image is active, nothing happens.
        if (Image1.activeSelf == true)
        {
            SelectAssets.GetComponent<PopulateAssetsToOptimize>().AddToTheListOfNotToAdd(theAsset, Image1, Image2, moduleAssetSelection);
        }
        else if (Image2.activeSelf == true)
        {
            SelectAssets.GetComponent<PopulateAssetsToOptimize>().RemoveFromListOfNotToAdd(theAsset, Image1, Image2, moduleAssetSelection);
        }
    }
}
