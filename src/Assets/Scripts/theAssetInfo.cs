using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds one AssetInfo on a GameObject, and both callbacks are empty.
/// </summary>
public class theAssetInfo : MonoBehaviour
{
    public OptimizationOutputDoNext.AssetInfo theAsset;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
