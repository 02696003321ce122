using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds no state, and both callbacks are empty.
/// </summary>
public class UpdateSystem : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
