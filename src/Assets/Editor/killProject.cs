using UnityEngine;
using UnityEngine.SceneManagement;

public class killProject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void KillProject()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
