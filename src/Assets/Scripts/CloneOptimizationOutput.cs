using UnityEngine;

/// <summary>
/// Clones the drop-down menu under its parent when clicked.
/// </summary>
public class CloneOptimizationOutput : MonoBehaviour
{
    public GameObject dropdown;
    public GameObject dropdownParent;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Clicked()
    {
        // Assigning transform.parent keeps the clone's world position; each click adds one more
        // clone.
        Instantiate(dropdown).transform.parent = dropdownParent.transform;
    }
}
