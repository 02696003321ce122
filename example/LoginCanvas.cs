using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The first scene's Manager and the "Login" scene's canvas, wired as the scene files wire them.
public static class LoginCanvas
{
    public static GameObject Manager(string whatAreWeDoing, string serverURL)
    {
        GameObject manager = new GameObject("Manager");
        LoadManager load = manager.AddComponent<LoadManager>();
        load.self = manager;
        load.whatAreWeDoing = whatAreWeDoing;
        ApiSystem api = manager.AddComponent<ApiSystem>();
        api.serverURL = serverURL;
        api.processingFilesURL = serverURL;
        manager.AddComponent<findUnreal>();
        return manager;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    public static GameObject Text(GameObject parent, string name)
    {
        GameObject child = Child(parent, name);
        child.AddComponent<TextMeshProUGUI>();
        return child;
    }

    public static GameObject Button(GameObject parent, string name)
    {
        GameObject child = Child(parent, name);
        child.AddComponent<Button>();
        child.AddComponent<Image>();
        return child;
    }

    public static GameObject Build()
    {
        GameObject canvas = new GameObject("LoginCanvas");
        GameObject userLogin = Child(canvas, "UserLogin");
        GameObject email = Child(userLogin, "Email");
        GameObject password = Child(userLogin, "Password");
        TMP_InputField emailField = email.AddComponent<TMP_InputField>();
        TMP_InputField passwordField = password.AddComponent<TMP_InputField>();
        GameObject submit = Button(userLogin, "Submit");

        Setup setup = canvas.AddComponent<Setup>();
        setup.UserLogin = userLogin;
        setup.ForgotPassword = Child(canvas, "ForgotPassword");
        setup.NeedHelp = Child(canvas, "NeedHelp");
        setup.checking = Child(canvas, "Checking");
        setup.ForgotPasswordPascodePage = Child(canvas, "ForgotPasswordPascodePage");
        setup.exitPopup = Child(canvas, "ExitPopup");
        setup.settingsScreen = Child(canvas, "SettingsScreen");
        setup.EmailGameObject = Child(setup.ForgotPassword, "ForgotEmail");
        setup.EmailGameObject.AddComponent<TMP_InputField>();
        setup.theWordsToFix = Text(setup.ForgotPassword, "Words");
        setup.inputField1 = emailField;
        setup.inputField2 = passwordField;

        clickOnSubmit submitClick = submit.AddComponent<clickOnSubmit>();
        submitClick.theButton = submit;
        submitClick.theNewButton = Button(userLogin, "TryAgain");
        submitClick.theEmail = email;
        submitClick.thePassword = password;
        submitClick.errorPopup = Text(userLogin, "ErrorPopup");
        submitClick.checking = setup.checking;
        submitClick.loginSuccessful = Child(userLogin, "LoginSuccessful");
        submitClick.theCanvas = canvas;
        submit.GetComponent<Button>().onClick.AddListener(submitClick.SomeoneClicked);

        canvas.AddComponent<sutoLogin>().thisAsset = submit;
        return canvas;
    }
}
