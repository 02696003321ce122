using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    private static TMP_InputField Field(GameObject canvas, string path)
    {
        return canvas.transform.Find(path).GetComponent<TMP_InputField>();
    }

    [Fact]
    public void J3_RememberedLoginAndTab()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, GameObject canvas) = LoginTests.LoginScene(server, "project");
        ApiSystem api = GameObject.Find("Manager").GetComponent<ApiSystem>();
        api.LoginTesting("demo.user@mail.example", "password");
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(api.oneTimeLogin)));
        GameObject good = Scene.Text("Good"), bad = Scene.Text("Bad");
        api.PasswordResetClicked("demo.user@mail.example", api.oneTimeLogin, "p@ss word+1", good, bad);
        Assert.True(host.RunUntil(() => good.GetComponent<TMP_Text>().text == "Password reset successful"));

        // Not remembered: nothing is saved.
        clickOnSubmit submit = canvas.transform.Find("UserLogin/Submit").GetComponent<clickOnSubmit>();
        submit.userClickedRememberMe();
        Assert.False(submit.rememberMe);
        submit.SomeoneForgot();
        submit.SomeoneForgot();
        Field(canvas, "UserLogin/Email").text = "demo.user@mail.example";
        Field(canvas, "UserLogin/Password").text = "p@ss word+1";
        submit.SomeoneClicked();
        Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == "ProjectScanner"));
        string saved = Path.Combine(Application.persistentDataPath, "SaveData.txt");
        Assert.False(File.Exists(saved));

        // Remembered: the next start fills the fields from SaveData.txt and logs in with them.
        host.RegisterScene("Start", () => { });
        SceneManager.LoadScene("Login");
        host.RunFrames(3);
        canvas = GameObject.Find("LoginCanvas");
        Field(canvas, "UserLogin/Email").text = "demo.user@mail.example";
        Field(canvas, "UserLogin/Password").text = "p@ss word+1";
        host.Click(canvas.transform.Find("UserLogin/Submit").gameObject);
        Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == "ProjectScanner"));
        Assert.True(File.Exists(saved));
        SceneManager.LoadScene("Login");
        host.RunFrames(3);
        canvas = GameObject.Find("LoginCanvas");
        Assert.Equal("demo.user@mail.example", Field(canvas, "UserLogin/Email").text);
        Assert.Equal("p@ss word+1", Field(canvas, "UserLogin/Password").text);
        host.Click(canvas.transform.Find("UserLogin/Submit").gameObject);
        Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == "ProjectScanner"));

        // Tab moves the focus between the two fields.
        SceneManager.LoadScene("Login");
        host.RunFrames(3);
        canvas = GameObject.Find("LoginCanvas");
        host.PressKey(KeyCode.Tab);
        host.Frame();
        Assert.True(Field(canvas, "UserLogin/Email").isFocused);
        host.PressKey(KeyCode.Tab);
        host.Frame();
        Assert.True(Field(canvas, "UserLogin/Password").isFocused);
        Assert.False(Field(canvas, "UserLogin/Email").isFocused);
    }

    private static SubmitClick OfflineLogin(UnityHost host, bool remember)
    {
        SubmitClick submit = null;
        CheckBoxToggle toggle = null;
        host.RegisterScene("Offline", () =>
        {
            GameObject canvas = Scene.Object("Offline");
            toggle = Scene.Add<CheckBoxToggle>(Scene.Object("Remember", canvas.transform), null);
            toggle.RememberMeToggle = toggle.gameObject.AddComponent<Toggle>();
            toggle.UsernameInputField = Scene.Input("Email", canvas.transform);
            toggle.PasswordInputField = Scene.Input("Password", canvas.transform);
            submit = Scene.Add<SubmitClick>(Scene.Button("Submit", canvas.transform), null);
            submit.EmailInput = toggle.UsernameInputField.gameObject;
            submit.PasswordInput = toggle.PasswordInputField.gameObject;
            submit.CheckboxScript = toggle;
            submit.SubmitButton = submit.gameObject;
            submit.nextSceneName = "Next";
        });
        host.RegisterScene("Next", () => { });
        SceneManager.LoadScene("Offline");
        host.RunFrames(3);
        toggle.RememberMeToggle.isOn = remember;
        return submit;
    }

    [Fact]
    public void J3_J4_OfflineDemoLoginKeptByTheCheckbox()
    {
        UnityHost host = Scene.NewHost();
        SubmitClick submit = OfflineLogin(host, true);
        submit.EmailInput.GetComponent<TMP_InputField>().text = "demo.user@mail.example";
        submit.PasswordInput.GetComponent<TMP_InputField>().text = "wrong";
        submit.SomeoneClicked();
        Assert.True(submit.errorPopup.activeSelf);

        submit.PasswordInput.GetComponent<TMP_InputField>().text = "password";
        submit.SomeoneClicked();
        host.RunFrames(2);
        Assert.Equal("Next", SceneManager.GetActiveScene().name);
        Assert.Equal("demo.user@mail.example", PlayerPrefs.GetString("username"));

        // CheckBoxToggle restores what SubmitClick kept, and clears it when unchecked.
        submit = OfflineLogin(host, true);
        Assert.Equal("demo.user@mail.example", submit.EmailInput.GetComponent<TMP_InputField>().text);
        Assert.Equal("password", submit.PasswordInput.GetComponent<TMP_InputField>().text);
        submit.CheckboxScript.RememberMeToggle.isOn = false;
        Assert.False(PlayerPrefs.HasKey("username"));
        Assert.Equal(0, PlayerPrefs.GetInt("RememberMe"));
    }

    [Fact]
    public void J5_ApiCallSystemAndResetPasswordManagerReachTheirAddresses()
    {
        PlatformServer server = PlatformServer.StartLocal();
        UnityHost host = Scene.NewHost();
        ApiCallSystem login = null;
        ResetPasswordManager reset = null;
        host.Build(() =>
        {
            login = Scene.Object("Login").AddComponent<ApiCallSystem>();
            reset = Scene.Add<ResetPasswordManager>(Scene.Object("Reset"), null);
            reset.EmailInput.AddComponent<InputField>();
        });
        UnityHost.SetField(login, "apiUrl", server.Url + "/applicationapi/v1/login/");
        UnityHost.SetField(reset, "resetPasswordApiUrl", server.Url + "/applicationapi/v1/workflows/reset_password/");
        host.RunFrames(2);
        TMP_InputField email = Scene.Input("Email"), password = Scene.Input("Password");
        GameObject error = Scene.Object("Error"), checking = Scene.Object("Checking"), success = Scene.Object("Success"), again = Scene.Object("Again");
        error.SetActive(false);
        success.SetActive(false);
        again.SetActive(false);
        email.text = "demo.user@mail.example";
        password.text = "wrong";
        login.StartSomeoneClickedApiCall(email.gameObject, password.gameObject, error, checking, success, again);
        Assert.True(host.RunUntil(() => error.activeSelf));
        Assert.True(again.activeSelf);
        Assert.False(checking.activeSelf);
        password.text = "password";
        login.StartSomeoneClickedApiCall(email.gameObject, password.gameObject, error, checking, success, again);
        Assert.True(host.RunUntil(() => success.activeSelf));

        host.Click(reset.SubmitButton);
        host.RunFrames(20);
        Assert.Null(server.ResetCode("demo.user@mail.example"));
        reset.EmailInput.GetComponent<InputField>().text = "demo.user@mail.example";
        host.Click(reset.SubmitButton);
        Assert.True(host.RunUntil(() => server.ResetCode("demo.user@mail.example") != null));
    }

    [Fact]
    public void J6_ForgotPasswordResetsWithTheMailedCode()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, GameObject canvas) = LoginTests.LoginScene(server, "project");
        Setup setup = canvas.GetComponent<Setup>();
        ApiSystem api = GameObject.Find("Manager").GetComponent<ApiSystem>();
        setup.ForgotPassword.SetActive(true);
        TMP_InputField email = setup.EmailGameObject.GetComponent<TMP_InputField>();

        email.text = "nobody@mail.example";
        setup.PasswordReset();
        Assert.True(host.RunUntil(() => setup.theWordsToFix.GetComponent<TMP_Text>().text == "Email Doesn't Exist"));
        email.text = "demo.user@mail.example";
        setup.PasswordReset();
        Assert.True(host.RunUntil(() => setup.ForgotPasswordPascodePage.activeSelf));
        Assert.False(setup.ForgotPassword.activeSelf);

        ForgotPasswordReset forgot = null;
        host.Build(() => forgot = Scene.Add<ForgotPasswordReset>(Scene.Object("Passcode", setup.ForgotPasswordPascodePage.transform), canvas));
        host.RunFrames(2);
        forgot.theEmail.GetComponent<TMP_InputField>().text = "demo.user@mail.example";
        forgot.theNewPassword.GetComponent<TMP_InputField>().text = "new-password";
        forgot.theOneTimeCode.GetComponent<TMP_InputField>().text = "WRONG123";
        forgot.ThePasswordReset();
        Assert.True(host.RunUntil(() => forgot.theWordsBad.GetComponent<TMP_Text>().text == "One Time Key is Incorrect"));
        forgot.theOneTimeCode.GetComponent<TMP_InputField>().text = server.ResetCode("demo.user@mail.example").ToUpper();
        forgot.ThePasswordReset();
        Assert.True(host.RunUntil(() => forgot.theWordsGood.GetComponent<TMP_Text>().text == "Your Password Has Been Reset"));
        Assert.True(host.RunUntil(() => !forgot.theUI.activeSelf && !forgot.theForgotUI.activeSelf));
        api.LoginTesting("demo.user@mail.example", "new-password");
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(api.oneTimeLogin)));

        // A server that can't be reached.
        api.serverURL = "http://127.0.0.1:9";
        setup.ForgotPassword.SetActive(true);
        setup.PasswordReset();
        Assert.True(host.RunUntil(() => setup.theWordsToFix.GetComponent<TMP_Text>().text == "Something Happened"));
        forgot.ThePasswordReset();
        Assert.True(host.RunUntil(() => forgot.theWordsBad.GetComponent<TMP_Text>().text == "Cannot connect to destination host"));
        Assert.True(forgot.theWordsBad.activeSelf);
    }

    [Fact]
    public void J7_ChooseNewPasswordRulesAndReset()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, GameObject canvas) = LoginTests.LoginScene(server, "project");
        ApiSystem api = GameObject.Find("Manager").GetComponent<ApiSystem>();
        ChooseNewPassword choose = null;
        host.Build(() => choose = Scene.Add<ChooseNewPassword>(Scene.Object("Choose", canvas.transform), canvas));
        host.RunFrames(2);
        TMP_InputField email = UnityHost.GetField<TMP_InputField>(choose, "emailInputField");
        TMP_InputField code = UnityHost.GetField<TMP_InputField>(choose, "newCodeInputField");
        TMP_InputField password = UnityHost.GetField<TMP_InputField>(choose, "newPasswordInputField");
        TMP_InputField confirm = UnityHost.GetField<TMP_InputField>(choose, "newPasswordConfirmInputField");
        GameObject resetOn = UnityHost.GetField<GameObject>(choose, "resetPasswordButtonActive");

        email.text = "demo.user@mail.example";
        password.text = "secret";
        confirm.text = "secret";
        code.text = "abc1234";
        Assert.False(resetOn.activeSelf);
        code.text = "abc1234!";
        Assert.False(resetOn.activeSelf);
        code.text = "abcd1234";
        Assert.Equal("ABCD1234", code.text);
        Assert.True(resetOn.activeSelf);
        email.text = "not an email";
        Assert.False(resetOn.activeSelf);
        email.text = "demo.user@mail.example";
        confirm.text = "other";
        Assert.False(resetOn.activeSelf);
        confirm.text = "secret";
        Assert.True(resetOn.activeSelf);

        choose.OnClickResetPassword();
        GameObject fail = UnityHost.GetField<GameObject>(choose, "textPassswordFailMessage");
        Assert.True(host.RunUntil(() => fail.activeSelf));

        GameObject mail = Scene.Object("MailField");
        mail.AddComponent<TMP_InputField>().text = "demo.user@mail.example";
        api.StartPasswordResetApiCallClicked(mail);
        Assert.True(host.RunUntil(() => server.ResetCode("demo.user@mail.example") != null));
        choose.gameObject.SetActive(false);
        choose.gameObject.SetActive(true);
        email.text = "demo.user@mail.example";
        password.text = "chosen";
        confirm.text = "chosen";
        code.text = server.ResetCode("demo.user@mail.example");
        choose.OnClickResetPassword();
        GameObject success = UnityHost.GetField<GameObject>(choose, "textPassswordSuccessMessage");
        Assert.True(host.RunUntil(() => success.activeSelf));
        Assert.Equal("Password reset successful", success.GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void J8_NeedHelpAppendsTheEntry()
    {
        UnityHost host = Scene.NewHost();
        NeedHelpSubmitClick help = null;
        host.Build(() => help = Scene.Add<NeedHelpSubmitClick>(Scene.Object("NeedHelp"), null));
        string file = Path.Combine(Application.persistentDataPath, "UserResponses.txt");
        UnityHost.SetField(help, "filePath", file);
        host.RunFrames(2);
        help.NameInputPrefab.GetComponent<TMP_InputField>().text = "Ada";
        host.Click(help.SubmitButton.gameObject);
        Assert.False(File.Exists(file));
        help.EmailInputPrefab.GetComponent<TMP_InputField>().text = "ada@mail.example";
        help.NotesInputPrefab.GetComponent<TMP_InputField>().text = "It hangs";
        host.Click(help.SubmitButton.gameObject);
        host.Click(help.SubmitButton.gameObject);
        Assert.Equal("Name: Ada\nEmail: ada@mail.example\nNotes: It hangs\n---\n" + "Name: Ada\nEmail: ada@mail.example\nNotes: It hangs\n---\n", File.ReadAllText(file));
    }
}
