using UnityEngine;

/// <summary>
/// Adds no behaviour; both Unity callbacks are empty.
/// </summary>
public class UserCred : MonoBehaviour
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
