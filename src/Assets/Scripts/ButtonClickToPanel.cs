/*
 * Shows a chosen GameObject when OnClickActivate is called.
 */
using UnityEngine;


public class ButtonClickToPanel : MonoBehaviour
{
    [SerializeField] private GameObject objectToSetActive;

    public void OnClickActivate()
    {
        objectToSetActive.SetActive(true);

    }
}
