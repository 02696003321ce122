using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so attaching this component adds no behaviour.
/// </summary>
public class CameraProfiler1 : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    

}
