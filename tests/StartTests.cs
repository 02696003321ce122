using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void J1_StartKeepsTheManagerAndOpensLogin()
    {
        UnityHost host = Scene.NewHost();
        host.RegisterScene("Start", () => Scene.Manager());
        host.RegisterScene("Login", () => Scene.Object("Canvas"));
        host.Start("Start");
        host.RunFrames(3);

        Assert.Equal("Login", SceneManager.GetActiveScene().name);
        GameObject manager = GameObject.Find("Manager");
        Assert.NotNull(manager.GetComponent<ApiSystem>());
        Assert.NotNull(manager.GetComponent<findUnreal>());
        Assert.NotNull(GameObject.Find("Canvas"));
    }
}
