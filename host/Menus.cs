using UnityEngine;
using UnityEngine.UI;
using static Make;

/// <summary>The menu bar with its options panel, reset player and debug mode.</summary>
public static partial class Scenes
{
    static void MenuBar()
    {
        var bar = Add<MenuBar>("MenuBar");
        bar.BarAnimator = bar.gameObject.AddComponent<Animator>();
        bar.Menu = IconButton("Menu", bar.transform);
        bar.ButtonAnimator = bar.Menu.gameObject.AddComponent<Animator>();
        bar.Sound = IconButton("Sound", bar.transform);
        bar.Music = IconButton("Music", bar.transform);
        bar.Option = IconButton("Option", bar.transform);
        bar.Exit = IconButton("Exit", bar.transform);
        bar.OptionsPanel = Options();
        Text("DebugInfo", null, "Debug").gameObject.AddComponent<GameObjectEnableOnDebug>();
    }

    /// <summary>A button whose icon is its child 0.</summary>
    static Button IconButton(string name, Transform parent)
    {
        var button = Button(name, parent, name);
        Obj(name + "Icon", button.transform, typeof(Image)).GetComponent<Image>().sprite = Sprite(name);
        return button;
    }

    static OptionsController Options()
    {
        var options = Panel<OptionsController>("Options");
        options.Apply = Button("Apply", options.transform, "Apply");
        options.Close = Button("OptionsClose", options.transform, "Close");
        options.Music = Toggle("MusicToggle", options.transform, "Music");
        options.Sound = Toggle("SoundToggle", options.transform, "Sound");
        options.LangText = Text("Language", options.transform);
        options.LangTextFlat = Text("LanguageFlat", options.transform);
        Button("PrevLanguage", options.transform, "<").onClick.AddListener(options.PrevLang);
        Button("NextLanguage", options.transform, ">").onClick.AddListener(options.NextLang);
        return options;
    }

    static Toggle Toggle(string name, Transform parent, string label)
    {
        var toggle = Add<Toggle>(name, parent);
        toggle.gameObject.AddComponent<TMPro.TextMeshProUGUI>().text = label;
        return toggle;
    }

    static void LoginExtras()
    {
        Button("ResetPlayer", null, "Reset player").gameObject.AddComponent<ResetPlayerButton>();
        var logo = Button("Logo", null, "Crozzles");
        logo.onClick.AddListener(logo.gameObject.AddComponent<DebugEnabler>().Tap);
    }

    /// <summary>The Facebook connect button, shown to a player with no Facebook id.</summary>
    static void FacebookConnect()
    {
        var button = Button("FacebookConnect", null, "Connect with Facebook");
        var connect = button.gameObject.AddComponent<FBConnectButton>();
        (connect.connect, connect.connectAnimator) = (button, button.gameObject.AddComponent<Animator>());
        connect.buttonCanvasGroup = button.gameObject.AddComponent<CanvasGroup>();
    }

    static void InviteFriends()
    {
        var panel = Panel<InviteFriendsController>("InviteFriendsPanel");
        Set(panel, "inviteButton", Button("Invite", panel.transform, "Invite"));
        Set(panel, "closeButton", Button("InviteClose", panel.transform, "Close"));
        Set(panel, "nativeShare", panel.gameObject.AddComponent<NativeShare>());
        var open = Text("InviteFriends", null, "Invite friends").gameObject.AddComponent<DelayedAction>();
        open.Delay = 0.2f;
        open.OnClick.AddListener(panel.OpenPanel);
    }
}
