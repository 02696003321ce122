/*
 * Only holds a reference to a texture button object; Start is empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TextureButton : MonoBehaviour
{
    public GameObject TheTextureButton;
    void Start()
    {

    }
}
