/*
 * Loads the scene named by sceneToLoad when OnButtonClick is invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitcher : MonoBehaviour
{
    public string sceneToLoad;

    public void OnButtonClick()
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}
