using UnityEngine;

public class LoadPrefabManager : MonoBehaviour
{
    public GameObject[] prefabs; // Array to hold prefabs
    public int activePrefabIndex; // Index of the prefab to activate

    /// <summary>
    /// Hiding everything first ensures that at most one prefab is active afterwards.
    /// </summary>
    void Start()
    {
        // Deactivate all prefabs initially
        DeactivateAllPrefabs();

        // Activate the specific prefab
        ActivateSpecificPrefab();
    }

    void DeactivateAllPrefabs()
    {
        foreach (GameObject prefab in prefabs)
        {
            prefab.SetActive(false);
        }
    }

    void ActivateSpecificPrefab()
    {
        // An index outside the array leaves every prefab hidden instead of throwing.
        if (activePrefabIndex >= 0 && activePrefabIndex < prefabs.Length)
        {
            prefabs[activePrefabIndex].SetActive(true);
        }
    }
}
