/*
 * Only holds a reference to a template button object; Start is empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TemplateButton : MonoBehaviour
{
    public GameObject TheTemplateButton;
    void Start()
    {

    }
}
