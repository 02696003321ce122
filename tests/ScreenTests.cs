using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    private static GameObject Panel(string name, bool active = true)
    {
        GameObject panel = Scene.Object(name);
        panel.SetActive(active);
        return panel;
    }

    [Fact]
    public void J9_PanelAndScreenSwitchers()
    {
        UnityHost host = Scene.NewHost();
        host.RegisterScene("Login", () => { });
        host.RegisterScene("ProjectScanner", () => { });
        host.Start("Login");
        GameObject a = null, b = null, c = null, settings = null;
        List<MonoBehaviour> switchers = new List<MonoBehaviour>();
        host.Build(() =>
        {
            a = Panel("A");
            b = Panel("B", false);
            c = Panel("C", false);
            ForgotPasswordClick forgot = Scene.Button("Forgot").AddComponent<ForgotPasswordClick>();
            forgot.OriginalPrefab = a;
            forgot.PasswordResetPrefab = b;
            LastPrefab last = Scene.Button("Last").AddComponent<LastPrefab>();
            last.CurrentPrefab = b;
            last.OriginalPrefab = a;
            NeedHelp help = Scene.Button("Help").AddComponent<NeedHelp>();
            help.OriginalPrefab = a;
            help.NeedHelpPrefab = c;
            NextPrefab next = Scene.Button("Next").AddComponent<NextPrefab>();
            next.OriginalPrefab = c;
            next.NewPrefab = b;
            BackButtonTemplate back = Scene.Button("BackTemplate").AddComponent<BackButtonTemplate>();
            back.CurrentPrefab = b;
            back.LastPrefab = c;
            NextButtonTemplate nextTemplate = Scene.Button("NextTemplate").AddComponent<NextButtonTemplate>();
            nextTemplate.OriginalPrefab = c;
            nextTemplate.NewPrefab = a;
            LeftClickSwitcher left = Scene.Object("Left").AddComponent<LeftClickSwitcher>();
            left.OriginalPrefab = a;
            left.NewPrefab = b;
            RightClickSwitcher right = Scene.Object("Right").AddComponent<RightClickSwitcher>();
            right.OriginalPrefab = b;
            right.NewPrefab = a;
            settings = Scene.Object("SettingsScreen");
            settings.AddComponent<SettingsScreen>();
            UserLoginScreen login = Scene.Object("LoginScreen").AddComponent<UserLoginScreen>();
            UnityHost.SetField(login, "settingsButton", Scene.Button("Gear").GetComponent<Button>());
        });
        host.RunFrames(2);

        host.Click(GameObject.Find("Forgot"));
        Assert.True(b.activeSelf && !a.activeSelf);
        host.Click(GameObject.Find("Last"));
        Assert.True(a.activeSelf && !b.activeSelf);
        host.Click(GameObject.Find("Help"));
        Assert.True(c.activeSelf && !a.activeSelf);
        host.Click(GameObject.Find("Next"));
        Assert.True(b.activeSelf && !c.activeSelf);
        host.Click(GameObject.Find("BackTemplate"));
        Assert.True(c.activeSelf && !b.activeSelf);
        host.Click(GameObject.Find("NextTemplate"));
        Assert.True(a.activeSelf && !c.activeSelf);
        host.Click(GameObject.Find("Left"), PointerEventData.InputButton.Right);
        Assert.True(a.activeSelf);
        host.Click(GameObject.Find("Left"));
        Assert.True(b.activeSelf && !a.activeSelf);
        host.Click(GameObject.Find("Right"));
        Assert.True(b.activeSelf);
        host.Click(GameObject.Find("Right"), PointerEventData.InputButton.Right);
        Assert.True(a.activeSelf && !b.activeSelf);

        // SettingsScreen hides itself and toggles through the login screen's settings button.
        Assert.False(settings.activeSelf);
        host.Click(GameObject.Find("Gear"));
        Assert.True(settings.activeSelf);
        host.Click(GameObject.Find("Gear"));
        Assert.False(settings.activeSelf);

        GameObject p0 = null, p1 = null, target = null, closeA = null, closeB = null, on = null, off = null, popup = null;
        numberOfOutputs count = null;
        ProfilingButton profiling = null;
        OutputScreen output = null;
        InstallButton install = null;
        CloneOptimizationOutput clone = null;
        GameObject hoverButton = null;
        host.Build(() =>
        {
            p0 = Panel("P0");
            p1 = Panel("P1");
            LoadPrefabManager manager = Scene.Object("Prefabs").AddComponent<LoadPrefabManager>();
            manager.prefabs = new[] { p0, p1 };
            manager.activePrefabIndex = 1;
            target = Panel("Target", false);
            ButtonClickToPanel toPanel = Scene.Object("ToPanel").AddComponent<ButtonClickToPanel>();
            UnityHost.SetField(toPanel, "objectToSetActive", target);
            closeA = Panel("CloseA");
            closeB = Panel("CloseB");
            CloseButtons close = Scene.Object("Close").AddComponent<CloseButtons>();
            UnityHost.SetField(close, "_closePanels", new[] { closeA, closeB });
            UnityHost.SetField(close, "_closeButton", Scene.Button("X").GetComponent<Button>());
            on = Panel("On", false);
            off = Panel("Off");
            popup = Panel("Popup", false);
            OnAwakeSetTheseActives awake = popup.AddComponent<OnAwakeSetTheseActives>();
            UnityHost.SetField(awake, "SetTheseActive", new[] { on });
            UnityHost.SetField(awake, "SetTheseInActive", new[] { off });
            setup first = Scene.Object("setup").AddComponent<setup>();
            first.UserLogin = Panel("UserLogin", false);
            first.ForgotPassword = Panel("ForgotPassword");
            first.NeedHelp = Panel("NeedHelpPanel");
            first.checking = Panel("Checking");
            Scene.Object("NeedHelpSetup").AddComponent<NeedHelpSetup>().thankYou = Panel("ThankYou");
            count = Scene.Object("Count").AddComponent<numberOfOutputs>();
            profiling = Scene.Add<ProfilingButton>(Scene.Object("Profiling"), null);
            GameObject canvas = Scene.Object("ProjectScannerCanvas");
            Scene.Add<WhereToGoBackToProjectScanner>(canvas, canvas);
            output = Scene.Add<OutputScreen>(Scene.Object("Output"), canvas);
            install = Scene.Add<InstallButton>(Scene.Object("Install"), canvas);
            Scene.Text("Label", install.theInstallButton.transform);
            clone = Scene.Add<CloneOptimizationOutput>(Scene.Object("Clone"), null);
            hoverButton = Scene.Button("Hover");
            hoverButton.AddComponent<clickOnSubmit>().theButton = hoverButton;
            Scene.Object("killProject").AddComponent<killProject>();
        });
        host.RunFrames(2);

        Assert.True(p1.activeSelf && !p0.activeSelf);
        GameObject.Find("ToPanel").GetComponent<ButtonClickToPanel>().OnClickActivate();
        Assert.True(target.activeSelf);
        host.Click(GameObject.Find("X"));
        Assert.False(closeA.activeSelf || closeB.activeSelf);
        popup.SetActive(true);
        Assert.True(on.activeSelf && !off.activeSelf);
        Assert.True(GameObject.Find("UserLogin") && !GameObject.Find("ForgotPassword") && !GameObject.Find("NeedHelpPanel") && !GameObject.Find("Checking"));
        Assert.Null(GameObject.Find("ThankYou"));
        count.AddNumber();
        count.AddNumber();
        count.RemoveNumber();
        Assert.Equal(2, count.theNumber);
        Assert.False(profiling.theButton.GetComponent<Button>().interactable);
        profiling.CameraWait();
        Assert.True(host.RunUntil(() => profiling.theButton.GetComponent<Button>().interactable));
        Assert.False(output.theNewButton.activeSelf);
        output.Output();
        Assert.True(output.theNewButton.activeSelf && !output.theButton.activeSelf);
        Assert.Equal("Profile", install.theInstallButton.GetComponentInChildren<TMP_Text>().text);
        clone.Clicked();
        Assert.Equal(clone.dropdown.name + "(Clone)", clone.dropdownParent.transform.GetChild(0).name);
        host.Hover(hoverButton);
        Assert.Equal((Color)new Color32(255, 255, 255, 40), hoverButton.GetComponent<Image>().color);

        SceneSwitcher switcher = Scene.Object("Switcher").AddComponent<SceneSwitcher>();
        switcher.sceneToLoad = "ProjectScanner";
        switcher.OnButtonClick();
        host.RunFrames(1);
        Assert.Equal("ProjectScanner", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("P1"));
    }

    [Fact]
    public void J10_LinksOpenTheirAddresses()
    {
        PlatformServer server = PlatformServer.StartLocal();
        UnityHost host = Scene.NewHost();
        List<string> opened = new List<string>();
        Application.LogCallback watch = (text, stack, type) =>
        {
            if (text.StartsWith("Application.OpenURL: "))
            {
                opened.Add(text.Substring(21));
            }
        };
        Application.logMessageReceived += watch;
        ButtonClickToURL link = null;
        openWebsite website = null;
        CheckUserHasCards cards = null;
        host.Build(() =>
        {
            GameObject canvas = Scene.Object("ProjectScannerCanvas");
            WhereToGoBackToProjectScanner where = Scene.Add<WhereToGoBackToProjectScanner>(canvas, canvas);
            where.theManager = Scene.Manager("project", server);
            link = Scene.Object("Link").AddComponent<ButtonClickToURL>();
            UnityHost.SetField(link, "UrlToLaunch", "https://docs.example/start");
            website = Scene.Add<openWebsite>(Scene.Object("Website"), canvas);
            cards = Scene.Add<CheckUserHasCards>(Scene.Object("Cards"), canvas);
        });
        host.RunFrames(2);
        link.OnClickLaunchUrl();
        Scene.Object("Help").AddComponent<SendUserToHelp>().UserClickedOnButton();
        website.OpenURL();
        cards.UserClicksToUpdateBillingInfo();
        Assert.False(cards.theCreditCardButton.GetComponent<Button>().interactable);
        host.RunFrames(2);
        Application.logMessageReceived -= watch;

        Assert.Equal(new[] { "https://docs.example/start", "https://support.example/contact-us/", "https://platform.example/", "https://workflows.pricing.example/workflow/pricing" }, opened);
        Assert.True(cards.theCreditCardButton.GetComponent<Button>().interactable);
    }

    // The account screens on the ProjectScanner canvas, the seeded user logged in.
    private static (UnityHost, WhereToGoBackToProjectScanner, ApiSystem) Account(PlatformServer server)
    {
        UnityHost host = Scene.NewHost();
        host.RegisterScene("ProjectScanner", () => { });
        host.Start("ProjectScanner");
        ApiSystem api = Scene.LoggedIn(host, server);
        WhereToGoBackToProjectScanner where = null;
        host.Build(() => where = Scene.ProjectScanner());
        host.RunFrames(3);
        return (host, where, api);
    }

    [Fact]
    public void J11_CreditsAndActivity()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Account(server);
        CreditsUpdater credits = null;
        host.Build(() =>
        {
            credits = Scene.Add<CreditsUpdater>(where.CreditActivity, where.gameObject);
            GameObject row = Scene.Object("Row", Panel("Prefabs", false).transform);
            GameObject items = Scene.Object("TextItems", row.transform);
            Scene.Text("Date", items.transform);
            Scene.Text("Value", items.transform);
            Scene.Text("Details", items.transform);
            UnityHost.SetField(credits, "moduleCreditActivity", row);
            UnityHost.SetField(credits, "isLiveUpdating", true);
        });
        TextMeshProUGUI creditsText = UnityHost.GetField<TextMeshProUGUI>(credits, "creditsText");
        VerticalLayoutGroup group = UnityHost.GetField<VerticalLayoutGroup>(credits, "activityGroup");

        // No answer: no activity.
        api.serverURL = "http://127.0.0.1:9";
        where.CreditActivity.SetActive(true);
        Assert.True(host.RunUntil(() => group.transform.childCount == 1));
        Assert.Equal("0", creditsText.text);
        Assert.Equal(" No activity found.", group.transform.GetChild(0).Find("TextItems/Details").GetComponent<TMP_Text>().text);

        api.serverURL = server.Url;
        server.GiveCredits(1, 150);
        bool charged = false;
        api.StartCoroutine(ScannerTests.Then(api.ChargeUser("MyGame", "diag", "Level"), () => charged = true));
        Assert.True(host.RunUntil(() => charged));
        Assert.True(api.paymentSuccessful);
        Assert.True(host.RunUntil(() => creditsText.text == "51"));
        Transform entry = Assert.Single(group.transform.Cast<Transform>().ToList());
        Assert.Equal("MyGame_diag", entry.Find("TextItems/Value").GetComponent<TMP_Text>().text);
        Assert.Equal("MAP_Level", entry.Find("TextItems/Details").GetComponent<TMP_Text>().text);

        // Live updates: a second charge shows within the update period; none is made without the credits.
        charged = false;
        api.StartCoroutine(ScannerTests.Then(api.ChargeUser("MyGame", "process", "Level"), () => charged = true));
        Assert.True(host.RunUntil(() => charged));
        Assert.False(api.paymentSuccessful);
        server.GiveCredits(1, 99);
        api.StartCoroutine(ScannerTests.Then(api.ChargeUser("MyGame", "process", "Level"), () => charged = true));
        Assert.True(host.RunUntil(() => group.transform.childCount == 2 && creditsText.text == "51"));
    }

    [Fact]
    public void J12_PaymentInfoShowsNoCardThenThePlan()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Account(server);
        CheckUserHasCards cards = where.PaymentSettings.GetComponent<CheckUserHasCards>();
        where.PaymentSettings.SetActive(true);
        Assert.True(host.RunUntil(() => cards.noCard.activeSelf && cards.noCardPlaceHolderWords.GetComponent<TMP_Text>().text == "No payment method on file."));
        Assert.False(cards.hasCardParent.activeSelf);

        server.GiveCard(1, "Studio Plan");
        Assert.True(host.RunUntil(() => cards.hasCardParent.activeSelf));
        Assert.Equal("Studio Plan", cards.hasCard.GetComponent<TMP_InputField>().text);
        Assert.False(cards.noCard.activeSelf);
    }

    [Fact]
    public void J13_AccountSettings()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, GameObject canvas) = LoginTests.LoginScene(server, "project");
        canvas.transform.Find("UserLogin/Email").GetComponent<TMP_InputField>().text = "demo.user@mail.example";
        canvas.transform.Find("UserLogin/Password").GetComponent<TMP_InputField>().text = "password";
        host.Click(canvas.transform.Find("UserLogin/Submit").gameObject);
        Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == "ProjectScanner"));
        ApiSystem api = GameObject.Find("Manager").GetComponent<ApiSystem>();
        WhereToGoBackToProjectScanner where = null;
        SettingsButtons settings = null;
        host.Build(() =>
        {
            where = Scene.ProjectScanner();
            settings = Scene.Add<SettingsButtons>(Scene.Object("Settings", where.transform), where.gameObject);
            UnityHost.SetField(settings, "accountSettings", where.AccountSettings);
            UnityHost.SetField(settings, "passwordReset", where.PasswordReset);
            UnityHost.SetField(settings, "creditActivity", where.CreditActivity);
            UnityHost.SetField(settings, "paymentSettings", where.PaymentSettings);
            Scene.Text("Label", UnityHost.GetField<Button>(settings, "showPasswordButton").transform);
        });
        host.RunFrames(2);

        settings.ShowPasswordReset();
        Assert.True(where.PasswordReset.activeSelf && !where.AccountSettings.activeSelf);
        settings.ShowCreditActivity();
        Assert.True(where.CreditActivity.activeSelf && !where.PasswordReset.activeSelf);
        settings.ShowAccountSettings();
        Assert.True(where.AccountSettings.activeSelf && !where.CreditActivity.activeSelf);

        UnityHost.GetField<TMP_InputField>(settings, "emailInputField").text = "not-an-email";
        GameObject emailError = UnityHost.GetField<GameObject>(settings, "emailErrorMessage");
        Assert.True(emailError.activeSelf);
        UnityHost.GetField<TMP_InputField>(settings, "emailInputField").text = "demo@mail.com";
        Assert.False(emailError.activeSelf);

        Button show = UnityHost.GetField<Button>(settings, "showPasswordButton");
        TMP_InputField password = UnityHost.GetField<TMP_InputField>(settings, "passwordInputField");
        host.Click(show.gameObject);
        Assert.Equal(TMP_InputField.ContentType.Standard, password.contentType);
        Assert.Equal("Hide", show.GetText());
        host.Click(show.gameObject);
        Assert.Equal(TMP_InputField.ContentType.Password, password.contentType);
        Assert.Equal("Show", show.GetText());

        UnityHost.GetField<TMP_InputField>(settings, "newPasswordInputField").text = "changed-1";
        UnityHost.GetField<TMP_InputField>(settings, "newPasswordConfirmInputField").text = "changed-1";
        UnityHost.GetField<TMP_InputField>(settings, "newPassword").text = "not-the-new-one";
        settings.OnClickResetPassword();
        GameObject success = UnityHost.GetField<GameObject>(settings, "textPassswordSuccessMessage");
        GameObject failure = UnityHost.GetField<GameObject>(settings, "textPassswordWarningMessage");
        Assert.True(host.RunUntil(() => success.activeSelf));
        Assert.Equal("Password reset successful", success.GetComponent<TMP_Text>().text);
        Assert.False(failure.activeSelf);
        string token = api.oneTimeLogin;
        api.oneTimeLogin = null;
        api.LoginTesting("demo.user@mail.example", "changed-1");
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(api.oneTimeLogin)));

        // A refused change shows the server's words, not the success.
        api.oneTimeLogin = token + "-stale";
        settings.OnClickResetPassword();
        Assert.True(host.RunUntil(() => failure.activeSelf));
        Assert.Equal("Server gives error: One Time Key is Incorrect", failure.GetComponent<TMP_Text>().text);
        Assert.False(success.activeSelf);

        // So does a change that reaches no server.
        failure.SetActive(false);
        api.serverURL = "http://127.0.0.1:9";
        settings.OnClickResetPassword();
        Assert.True(host.RunUntil(() => failure.activeSelf));
        Assert.False(success.activeSelf);
    }
}
