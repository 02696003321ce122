using UnityEngine;

public class OnAwakeSetTheseActives : MonoBehaviour
{
    //When this pops, you want to activate this
    [Header("When this pops, you want to activate this")] [SerializeField]
    private GameObject[] SetTheseActive;

    //When this pops, you want these inactive
    [Header("When this pops, you want these inactive")] [SerializeField]
    private GameObject[] SetTheseInActive;

    private void OnEnable()
    {
        foreach (GameObject item in SetTheseActive)
        {
            item.SetActive(true);
        }

        foreach (GameObject item in SetTheseInActive)
        {
            item.SetActive(false);
        }
    }
}
