using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NavigationTests
{
    [Fact]
    public void J15_ProjectScannerMovesThroughItsScreens()
    {
        UnityHost host = Scene.NewHost();
        WhereToGoBackToProjectScanner where = null;
        host.Build(() =>
        {
            Scene.Manager();
            where = Scene.ProjectScanner();
        });
        host.RunFrames(3);
        Assert.True(where.Install.activeSelf);
        Assert.Same(where.gameObject, GameObject.Find("Manager").GetComponent<ApiSystem>().theCanvas);

        // Back on the first page stays there.
        where.GoToPreviousUIElement();
        where.OnPopupBackButton();
        Assert.True(where.Install.activeSelf);
        Assert.False(where.Back.activeSelf);

        where.ShowUIElement(where.Install);
        Assert.True(where.ProjectLocationPanel.activeSelf);
        Assert.False(where.Install.activeSelf);

        // Back from the client profiling screen skips what the user already has.
        ProjectProfiling system = where.SystemProfiling.GetComponent<ProjectProfiling>();
        where.SetTheCurrentUIElement(where.ProjectProfiling);
        where.ProjectProfiling.SetActive(true);
        where.GoToPreviousUIElement();
        Assert.True(where.Back.activeSelf);
        where.OnPopupBackButton();
        Assert.True(where.SystemProfiling.activeSelf);
        Assert.False(where.ProjectProfiling.activeSelf);
        Assert.False(where.Back.activeSelf);

        where.SystemProfiling.SetActive(false);
        where.SystemProfilerDoWeHaveData();
        where.ProjectProfiling.SetActive(true);
        where.OnPopupBackButton();
        Assert.True(where.DownloadSystem.activeSelf);

        where.DownloadSystem.SetActive(false);
        where.DownloadSystemDoWeHaveData();
        where.ProjectProfiling.SetActive(true);
        where.OnPopupBackButton();
        Assert.True(where.ProjectLocationPanel.activeSelf);
        Assert.False(where.DownloadSystem.activeSelf);
        Assert.True(system.doWeHaveData);

        // Back from the system profiling screen skips the download once the profiler is there.
        where.SetTheCurrentUIElement(where.SystemProfiling);
        where.Install.SetActive(false);
        where.OnPopupBackButton();
        Assert.True(where.ProjectLocationPanel.activeSelf);

        where.ShowExitPopup();
        Assert.True(where.Exit.activeSelf);
        where.GoToPreviousUIElement();
        where.OnPopupCancelButton();
        Assert.False(where.Back.activeSelf);
        where.Reboot();
        Assert.True(where.gameObject.activeSelf);
    }

    [Fact]
    public void J15_UEFNAndStageScannersMoveOnAndBack()
    {
        UnityHost host = Scene.NewHost();
        WhereToGoBackToUEFNScanner uefn = null;
        WhereToGoBackTo stage = null;
        host.RegisterScene("StageScanner", () => { });
        host.Start("StageScanner");
        host.Build(() =>
        {
            Scene.Manager();
            GameObject canvas = Scene.Object("UEFNCanvas");
            uefn = Scene.Add<WhereToGoBackToUEFNScanner>(canvas, canvas);
            Scene.Add<ProjectProfiling>(uefn.SystemProfiling, canvas);
            Scene.Add<SetDefaultButtons>(uefn.DownloadSystem, canvas);
            GameObject stageCanvas = Scene.Object("StageScannerCanvas");
            stage = Scene.Add<WhereToGoBackTo>(stageCanvas, stageCanvas);
        });
        host.RunFrames(3);

        uefn.Back.SetActive(true);
        uefn.OnPopupBackButton();
        Assert.True(uefn.Install.activeSelf);
        Assert.False(uefn.Back.activeSelf);
        uefn.ShowUIElement(uefn.Install);
        Assert.True(uefn.ProjectLocationPanel.activeSelf);
        uefn.SetTheCurrentUIElement(uefn.SystemProfiling);
        uefn.DownloadSystemDoWeHaveData();
        uefn.OnPopupBackButton();
        Assert.True(uefn.ProjectLocationPanel.activeSelf);

        Assert.True(stage.InstallScreen.activeSelf);
        stage.MoveToDownload();
        stage.ClickingForwardBack(stage.DownloadScreen0301);
        stage.GoingBack();
        Assert.True(stage.DownloadScreen0301.activeSelf);
        Assert.False(stage.ProfilingNotice.activeSelf);
        Assert.Same(stage.LocationScreen0201, stage.LastPannel);
        Assert.True(stage.LocationScreen0201.activeSelf);
        stage.ClickingForwardBack(stage.InstallScreen);
        stage.GoingBack();
        Assert.True(stage.InstallScreen.activeSelf);
        Assert.False(stage.LocationScreen0201.activeSelf);
        stage.ClickingForwardBack(stage.UploadScreen0501);
        stage.GoingBack();
        Assert.True(stage.UploadScreen0501.activeSelf);

        stage.Reboot();
        host.RunFrames(1);
        Assert.False(stage);
        Assert.Equal("StageScanner", SceneManager.GetActiveScene().name);
    }
}
