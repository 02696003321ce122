/*
 * Builds a list of assets that need polygon or texture optimization, one camera at a time, lets
 * the user exclude assets, and saves each camera's choice as JSON. ClickTheButton starts a
 * coroutine that clears the shown cards, has ApiCall import the current camera's frame data, picks
 * assets by working down each frame's polygon and texture targets, rebuilds the UI cards and
 * updates the progress label. ApiCall.currentIteration is a shared camera cursor that starts at 1.
 * MoveForward and MoveBackward step it, and SaveTheData uses it to pick the output file name.
 * Excluded assets are matched by actor name and stay out on every rebuild.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using System.Drawing;
using UnityEngine.EventSystems;
using System.Runtime.InteropServices;

public class PopulateAssetsToOptimize : MonoBehaviour
{
  public GameObject acceptButton;
  public GameObject waitForSelectButton;
  public GameObject theButtonToGetTheAssetDataFrom;
  public GameObject theCanvas;
  public List<Dictionary<string, Dictionary<int, object>>> theAssetsInfoToSendBack;
  public Dictionary<int, Dictionary<string, int>> framesAndOptimizationType;
  public Dictionary<int, Dictionary<string, List<int>>> framesMeshNamePolygonTexture;
  public GameObject container;
  public GameObject parentAsset;
  /// <summary>
  /// Frame data copied from ApiCall for the current camera. It is cleared and nulled whenever the
  /// camera changes.
  /// </summary>
  public List<OptimizationOutputDoNext.FrameAsset> frameAssets;
  /// <summary>
  /// Assets chosen for the current camera, with at most one per actor name. The cards show this
  /// list and SaveTheData serializes it.
  /// </summary>
  public List<OptimizationOutputDoNext.AssetInfo> theAssets;
  OptimizationOutputDoNext.AssetInfo thePossibleAssetToRemove;
  public List<OptimizationOutputDoNext.AssetInfo> nameOfAssetsToNoOptimize = new List<OptimizationOutputDoNext.AssetInfo>();
  /// <summary>
  /// Cards on screen for the chosen assets. Each card's GameObject name is the asset's actor name.
  /// </summary>
  public List<GameObject> theListOfAssetsThatShowUp = new List<GameObject>();
  /// <summary>
  /// Cards the user has excluded. They are matched to assets by GameObject name (the actor name),
  /// not by reference.
  /// </summary>
  public List<GameObject> theListOfAssetsThatShowUpButAreNotForOptimization = new List<GameObject>();
  public GameObject ProjectProfilingOptiErrorAsset;
  public GameObject theManager;
  public string jsonPathLocation;
  public string directoryPath;
  public GameObject uploadAndWhatCamera;
    // Start is called before the first frame update
    void Start()
    {
      theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
    }
    /// <summary>
    /// Awake runs before Start, so theManager is already set when any Start method runs. Start
    /// reads the same value again.
    /// </summary>
    void Awake()
    {
      theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ClickTheButton()
    {
      StartCoroutine(SlowThingsDown());
      
      
    }

    /// <summary>
    /// The steps run in a fixed order: reset, import, select, build cards, then set the label. Each
    /// step reads what the one before it produced. The yields give ApiCall a frame before its
    /// frameAssets is read. A cursor of 0 means no camera is chosen yet, so the first pass starts
    /// at camera 1.
    /// </summary>
    IEnumerator SlowThingsDown()
    {
        frameAssets = new List<OptimizationOutputDoNext.FrameAsset>();
        frameAssets.Clear();
        frameAssets = null;
        ResetForNextCameraOrSelectDeselect();
        yield return new WaitForSeconds(.1f);
        if(theCanvas.GetComponent<ApiCall>().currentIteration == 0)
        {
          theCanvas.GetComponent<ApiCall>().currentIteration = 1;
        }
        theCanvas.GetComponent<ApiCall>().ImportFrameData();
        yield return new WaitForEndOfFrame();
        frameAssets = theCanvas.GetComponent<ApiCall>().frameAssets;
        yield return new WaitForEndOfFrame();
        MakeTheAssetsToClick();
        yield return new WaitForEndOfFrame();
        FlipThough();
        yield return new WaitForEndOfFrame();
        SetTheAssets();
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Moves to the next camera and saves the selection for the camera just left. For example, on
    /// camera 2 of 3 the cursor becomes 3 and SaveTheData names the file after files[1]. Past the
    /// last camera it saves and then shows SelectAssets.
    /// </summary>
    public void MoveForward()
    {
      frameAssets?.Clear();
      frameAssets = null;
      theCanvas.GetComponent<ApiCall>().currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration + 1;
      if(theCanvas.GetComponent<ApiCall>().currentIteration <= theCanvas.GetComponent<ApiCall>().numberOfCameras)
      {
        int x = theCanvas.GetComponent<ApiCall>().currentIteration;
        int y = theCanvas.GetComponent<ApiCall>().numberOfCameras;
        uploadAndWhatCamera.GetComponent<TMP_Text>().text = string.Format("Camera {0} of {1}", x,y);
        SaveTheData();
        ClickTheButton();
      }
      else
      {
        SaveTheData();
       theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ShowUIElement(theCanvas.GetComponent<WhereToGoBackToProjectScanner>().SelectAssets); 
      }
      
    }

    /// <summary>
    /// Moves back without saving. At or below zero it returns to the UI element before SelectAssets
    /// and sets the cursor to 0. Otherwise it reloads the selection for the now-current camera.
    /// </summary>
    public void MoveBackward()
    {
      frameAssets?.Clear();
      frameAssets = null;
      theCanvas.GetComponent<ApiCall>().currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration - 1;
      
      int x = theCanvas.GetComponent<ApiCall>().currentIteration;
      int y = theCanvas.GetComponent<ApiCall>().numberOfCameras;
      uploadAndWhatCamera.GetComponent<TMP_Text>().text = string.Format("ASSET {0} of {1}", x,y);
      if(theCanvas.GetComponent<ApiCall>().currentIteration <= 0)
      {
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().SetTheCurrentUIElement(theCanvas.GetComponent<WhereToGoBackToProjectScanner>().SelectAssets);
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().GoToPreviousUIElement();
        theCanvas.GetComponent<ApiCall>().currentIteration = 0;
      }
      else
      {
        ClickTheButton();
      }
      
    }

    /// <summary>
    /// Destroys only the cards still in the shown list. Excluded cards sit in the other list and
    /// survive, so their names keep filtering later selections.
    /// </summary>
    public void ResetForNextCameraOrSelectDeselect()
    {
      theAssets = new List<OptimizationOutputDoNext.AssetInfo>();
      if(theListOfAssetsThatShowUp.Count > 0)
      {
        foreach(GameObject child in theListOfAssetsThatShowUp)  
        {
          Destroy(child);
        }
        theListOfAssetsThatShowUp.Clear();
      }
    }

    /// <summary>
    /// If the cursor is still 0, this moves it to camera 1 and shows the accept button. When
    /// numberOfCameras is 0 the label reads "Camera 1 of 1". The total in the last label comes from
    /// ApiSystem, not from ApiCall.
    /// </summary>
    public void SetTheAssets()
    {
      int x = theManager.GetComponent<ApiSystem>().theTotalNumberOfCameras;
      int ic = theCanvas.GetComponent<ApiCall>().currentIteration;
      if(ic == 0)
      {
        theCanvas.GetComponent<ApiCall>().currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration + 1;
        ic = theCanvas.GetComponent<ApiCall>().currentIteration;
        acceptButton.SetActive(true);
      }
      int y = theCanvas.GetComponent<ApiCall>().numberOfCameras;
      if(y == 0)
      {
        uploadAndWhatCamera.GetComponent<TMP_Text>().text = string.Format("Camera {0} of 1", ic);
      }
      else
      {
        uploadAndWhatCamera.GetComponent<TMP_Text>().text = string.Format("{0} of {1} being Optimized. Camera total {2}", ic, y, x);
      }
    }

    /// <summary>
    /// Returns one pixel-area entry per texture across all materials, keyed textureSize_0,
    /// textureSize_1 and so on in visit order. A textureSize of "512_256" gives 131072. Any other
    /// string is opened as an image file and its width times height is used. If opening or reading
    /// the file throws, the entry is 0.
    /// </summary>
    public Dictionary<string,int> GetPerTextureSizes(OptimizationOutputDoNext.AssetInfo asset)
    {
      int theTotalTextureSize = 0;
      int count = 0;
      Dictionary<string,int> theListOfSizes = new Dictionary<string, int>();

      foreach (KeyValuePair<string, OptimizationOutputDoNext.MaterialWithTexture> material in asset.materialWithTexture)
      {
        foreach (KeyValuePair<string, OptimizationOutputDoNext.TextureInfo> image in material.Value.Textures)
        {
          string size = image.Value.textureSize;
          string[] sizes = size.Split('_'); // store the sizes in string array
          if(sizes.Length == 2)
          {
            int x = int.Parse(sizes[0]) * int.Parse(sizes[1]);
            theTotalTextureSize = theTotalTextureSize + x;
            theListOfSizes.Add(string.Format("textureSize_{0}", count), x);
            count++;
          }
          else
          {
            try
            {
              // The using block disposes the image and releases the file after its size is read.
              using (System.Drawing.Image theImage = System.Drawing.Image.FromFile(size))
              {
                string width = theImage.Width.ToString();
                string height = theImage.Height.ToString();
                Console.WriteLine("Width: " + width + ", Height: " + height);
                sizes = new string[] { width, height };
                int x = int.Parse(sizes[0]) * int.Parse(sizes[1]);
                theTotalTextureSize = theTotalTextureSize + x;
                theListOfSizes.Add(string.Format("textureSize_{0}", count), x);
                count++;
              }
            }
            catch
            {
              int x = 0;
              theTotalTextureSize = theTotalTextureSize + x;
              theListOfSizes.Add(string.Format("textureSize_{0}", count), x);
              count++;
            }
            
          }
        }
      }
      
      return theListOfSizes;
    }

    /// <summary>
    /// This sum is the number shown on each card's "2GB" text field.
    /// </summary>
    public int CalculateTotalTextureSize(OptimizationOutputDoNext.AssetInfo asset)
    {
      return GetPerTextureSizes(asset).Values.Sum();
    }

    /// <summary>
    /// Swaps the two icons and moves the card from the shown list to the excluded list, using the
    /// first name match. It then reruns the whole pipeline so the selection is recalculated without
    /// that actor. The break is needed because the list is changed inside its own foreach.
    /// </summary>
    public void AddToTheListOfNotToAdd(OptimizationOutputDoNext.AssetInfo theAsset, GameObject Image1, GameObject Image2, GameObject selfGameObject)
    {
      Image1.SetActive(false);
      Image2.SetActive(true);
      theListOfAssetsThatShowUpButAreNotForOptimization.Add(selfGameObject);
      foreach (GameObject child in theListOfAssetsThatShowUp)  
      {
        if(child.name == selfGameObject.name)
        {
          theListOfAssetsThatShowUp.Remove(child);
          break;
        }
      }
      ClickTheButton();
    }

    /// <summary>
    /// Undoes an exclusion and destroys the excluded card. The rerun builds a fresh card if the
    /// asset is selected again.
    /// </summary>
    public void RemoveFromListOfNotToAdd(OptimizationOutputDoNext.AssetInfo theAsset, GameObject Image1, GameObject Image2, GameObject selfGameObject)
    {
      Image1.SetActive(true);
      Image2.SetActive(false);
        foreach (GameObject child in theListOfAssetsThatShowUpButAreNotForOptimization)  
        {
          if(child.name == selfGameObject.name)
          {
            theListOfAssetsThatShowUpButAreNotForOptimization.Remove(child);
            Destroy(child);
            break;
          }
        }
        ClickTheButton();
    }
    /// <summary>
    /// Removes the shown cards unless an excluded card has the same name. It then creates one card
    /// per asset in theAssets under parentAsset.
    /// </summary>
    public void FlipThough()
    {
      // remove the assets
        foreach (GameObject child in theListOfAssetsThatShowUp)  
        {
          bool shouldDestroy = true;
          foreach (GameObject checker in theListOfAssetsThatShowUpButAreNotForOptimization)  
          {
            if(child.name == checker.name)
            {
              shouldDestroy = false;
            }
          }
          if(shouldDestroy)
          {
            Destroy(child);
          }
        }
        theListOfAssetsThatShowUp.Clear();
      foreach (OptimizationOutputDoNext.AssetInfo a in theAssets)
      {
        
        GameObject newClone = Instantiate(container, parentAsset.transform);
        newClone.GetComponent<theAssetInfo>().theAsset = a;
        theListOfAssetsThatShowUp.Add(newClone);
        int childCount = newClone.transform.childCount;
        newClone.name = a.actorName;
        for (int i = 0; i < childCount; i++)
        {
            GameObject child = newClone.transform.GetChild(i).gameObject;
            // The text fields are found by the child names "Frame 59", "ASSET NAME" and "2GB" in
            // the container prefab. Renaming them there stops these updates.
            if(child.name == "Frame 59")
            {
              int childCountOther = child.transform.childCount;
              for (int j = 0; j < childCountOther; j++)
              {
                GameObject item = child.transform.GetChild(j).gameObject;
                if(item.name == "ASSET NAME")
                {
                  item.GetComponent<TMP_Text>().text = a.staticMeshName;
                }
                if(item.name == "2GB")
                {
                  item.GetComponent<TMP_Text>().text = CalculateTotalTextureSize(a).ToString();
                }
              }
            }
        }
      }
    }

    /// <summary>
    /// For each frame, takes assets in order of distance until the polygon and texture targets fall
    /// to zero or below. It writes the planned operation into each asset's OptimizationType and
    /// sets the accept and wait buttons.
    /// </summary>
    public void MakeTheAssetsToClick()
    {
      theAssets = new List<OptimizationOutputDoNext.AssetInfo>();
      bool aTargetUnmet = false;
      foreach(OptimizationOutputDoNext.FrameAsset FA in frameAssets)
      {
        int TextureNumber = FA.OptiNeeded.Texture.Number;
        int PolygonNumber = FA.OptiNeeded.Polygon.Number;

        // Sorting by descending distance means the farthest assets are taken first.
        List<OptimizationOutputDoNext.AssetInfo> polygonAssetList = FA.OptiNeeded.Polygon.Assets.OrderByDescending(a => a.distance).ToList();
        List<OptimizationOutputDoNext.AssetInfo> textureAssetList = FA.OptiNeeded.Texture.Assets.OrderByDescending(a => a.distance).ToList();
        HashSet<string> actorNameSet = new HashSet<string>(theListOfAssetsThatShowUpButAreNotForOptimization.Select(go => go.name));

        foreach (OptimizationOutputDoNext.AssetInfo t in polygonAssetList)
        {
          if(actorNameSet.Contains(t.actorName) == false)
          {
            // Each taken asset is counted as losing 30% of its polygons. For example, a target of
            // 1000 and an asset of 2000 polygons gives ceil(1000 - 600) = 400, so more assets are
            // taken. An asset whose mesh entry is not "0" keeps that entry but is still added and
            // counted.
            if(PolygonNumber > 0)
            {
             // The asset's own dictionary is edited in place, so SaveTheData serializes the
             // planned operation with the asset.
             Dictionary<string,string> dictionary = t.OptimizationType;
              List<string> keysToChange = new List<string>();

              foreach (string key in dictionary.Keys)
              {
                if(key == "mesh" && dictionary[key] == "0")
                {
                  keysToChange.Add(key);
                }
              }

              foreach (string key in keysToChange)
              {
                dictionary[key] = "decimate 30";
              }

              theAssets.Add(t);
              PolygonNumber = (int)Mathf.Ceil(PolygonNumber - (t.PolygonCount*.30f)); 

            }
          }
        }

        // aTargetUnmet carries across frames. Once any frame misses a target, the later button
        // states see it as true.
        aTargetUnmet = aTargetUnmet || PolygonNumber > 0;

        foreach (OptimizationOutputDoNext.AssetInfo t in textureAssetList)
        {
            bool set = (actorNameSet.Contains(t.actorName) == false);
            if(TextureNumber > 0 & set)
            {
            Dictionary<string,string> dictionary = t.OptimizationType;
              List<string> keysToChange = new List<string>();
              int size = 0;

              foreach (string key in dictionary.Keys)
              {
                if(key == "texture" && dictionary[key] == "0")
                {
                  keysToChange.Add(key);
                }
              }
              Dictionary<string,int> dictionaryOfSizes = GetPerTextureSizes(t);
              foreach (string key in keysToChange)
              {
                // The largest texture area is halved per side. For example, 2048_2048 gives
                // 4194304, whose square root is 2048, so the entry becomes "resize 1024". Areas of
                // 0 or 1 leave the entry unchanged.
                int theBiggestSizeAvailable = int.MinValue;
                foreach(var value in dictionaryOfSizes.Values)
                {
                    if (value > theBiggestSizeAvailable)
                    {
                      theBiggestSizeAvailable = value;
                    }
                }
                if(theBiggestSizeAvailable > 1)
                {
                  size = (int)Math.Sqrt(theBiggestSizeAvailable)/2;
                  dictionary[key] = string.Format("resize {0}", size);
                }
              }
              // The estimated saving is the new side squared times the texture count, so resize
              // 1024 with 3 textures gives 3145728. If no entry was changed, size stays 0 and the
              // target does not drop, but the asset is still added.
              int sizeForNumberResize = size*size*dictionaryOfSizes.Count;
              theAssets.Add(t);
              TextureNumber = (int)Mathf.Ceil(TextureNumber - sizeForNumberResize); 
            }
        }

        aTargetUnmet = aTargetUnmet || TextureNumber > 0;
        if(aTargetUnmet)
        {
          acceptButton.SetActive(false);
          waitForSelectButton.SetActive(true);
        }
        else
        {
          acceptButton.SetActive(true);
          waitForSelectButton.SetActive(false);
        }
      }
      // Keeps the first asset per actor name. Within a frame, polygon picks come before texture
      // picks.
      theAssets = theAssets
    .GroupBy(asset => asset.actorName) // Group by actorName
    .Select(group => group.First())     // Select the first asset per group
    .ToList();               // Convert back to List<AssetInfo>
    Debug.Log(theAssets);
    }

    public void SaveTheData()
    {
      string assets = System.IO.Path.GetFileNameWithoutExtension(theManager.GetComponent<ApiSystem>().projectLocation);
      
      string json = JsonConvert.SerializeObject(theAssets);

      
      string[] files = theCanvas.GetComponent<ApiCall>().files;
      // The folder is persistentDataPath/SETUP/ followed by the project file name without its
      // extension.
      directoryPath = Application.persistentDataPath + "/SETUP/" + assets;
      if(theCanvas.GetComponent<ApiCall>().numberOfCameras > 0)
      {
        int number = theCanvas.GetComponent<ApiCall>().currentIteration;
        // Reads files[currentIteration - 2], so the cursor has already moved one past the saved
        // camera. The last underscore segment is dropped from the name, so "a_b_c" becomes
        // "a_b.json".
        string[] parts = System.IO.Path.GetFileNameWithoutExtension(files[number-2]).Split('_');
        string part = string.Join("_", parts.Take(parts.Length - 1));
        jsonPathLocation = directoryPath + "/" + part + ".json";
      }
      else
      {
        int number = theCanvas.GetComponent<ApiCall>().currentIteration;
        string[] parts = System.IO.Path.GetFileNameWithoutExtension(files[number-2]).Split('_');
        string part = string.Join("_", parts.Take(parts.Length - 1));
        jsonPathLocation = directoryPath + "/" + part + ".json";
      }
      
      if (!Directory.Exists(directoryPath))
      {
          Directory.CreateDirectory(directoryPath);
      }
      
      // Any existing file at the path is deleted before the new JSON is written.
      while (File.Exists(jsonPathLocation))
      {
          File.Delete(jsonPathLocation);
      }
      File.WriteAllText(jsonPathLocation, json);

    }
}
