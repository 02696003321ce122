/*
 * Only holds a reference to an asset button object; Start is empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetButton : MonoBehaviour
{
    public GameObject TheAssetButton;
    void Start()
    {

    }
}
