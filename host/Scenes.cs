using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Make;

/// <summary>The game's scenes in build order, each built as its scene file holds it.</summary>
public static partial class Scenes
{
    public static readonly (string Name, Action Build)[] All =
    {
        ("Loading", Loading), ("Login", Login), ("Map", Map), ("Game", Game),
    };

    static string DataDir => Path.Combine(AppContext.BaseDirectory, "Data");

    static void Loading()
    {
        Add<GlobalController>("GlobalController").Server = GlobalController.GameServer.DEV;
        var loading = Add<LoadingController>("LoadingController");
        Add<ScreenFade>("ScreenFade", loading.transform);
        Persistent<ServerAPI>("ServerAPI");
        var audio = Add<AudioController>("AudioController");
        audio.GameAudioMixer = new AudioMixer { name = "GameAudioMixer" };
        audio.MusicSource = Add<AudioSource>("MusicSource", audio.transform);
        audio.MusicSource.clip = Clip("DefaultMusic");
        audio.SoundSource = Add<AudioSource>("SoundSource", audio.transform);
        Persistent<ConnectionManager>("ConnectionManager");
        Persistent<AnalyticsController>("AnalyticsController");
        Resources(Persistent<NoResourceLoader>("NoResourceLoader"));
        Persistent<MonoBehaviour>("FacebookManager", Type.GetType("Facebook.Unity.Example.FacebookManager, Game"));
        Persistent<AdManager>("AdManager");
        var bundles = Persistent<AssetBundleLoader>("AssetBundleLoader");
        (bundles.LoadAtStartup, bundles.AssetBundlePath) = (true, Path.Combine(DataDir, "Bundles", "Themes") + "\\");
        Text("LoadingText", null, "Loading").gameObject.AddComponent<LoadingText>();
        Set(Add<RotationTweener>("LoadingSpinner"), "rotationPerSecond", new Vector3(0, 0, -180));
    }

    static T Persistent<T>(string name, Type type = null) where T : Component
    {
        var g = Obj(name);
        g.AddComponent<DontDestroyOnLoad>();
        return (T)g.AddComponent(type ?? typeof(T));
    }

    static Camera MainCamera()
    {
        var cam = Add<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    static void Login()
    {
        MainCamera();
        Add<EventManager>("EventManager");
        Add<LoginController>("LoginController").Login = Button("Login", null, "Login");
        LoginExtras();
        FacebookConnect();
        MenuBar();
        ConnectionPanel();
    }

    static ConnectionController ConnectionPanel()
    {
        var panel = Panel<ConnectionController>("ConnectionPanel");
        Text("ConnectionText", panel.transform, "No connection");
        panel.close = Button("ConnectionClose", panel.transform, "Close");
        panel.back = Button("ConnectionBack", panel.transform, "Back");
        panel.closeAnimator = panel.close.gameObject.AddComponent<Animator>();
        panel.backAnimator = panel.back.gameObject.AddComponent<Animator>();
        return panel;
    }

    static void Map()
    {
        var cam = MainCamera();
        Add<EventManager>("EventManager");
        var theme = Add<MapTheme>("MapTheme");
        theme.gameObject.AddComponent<MapMover>().cam = cam;
        theme.LootBoxView = LootBoxView(theme);
        Add<PointerUI>("PointerUI", theme.transform).gameObject.AddComponent<SpriteRenderer>().sprite = Sprite("Pointer");
        var points = Add<PointsController>("Points");
        points.Lives = Text("Lives", points.transform);
        points.Gems = Text("Gems", points.transform);
        GemButton(points.transform);
        points.gameObject.AddComponent<Animator>();
        points.gameObject.AddComponent<PanelVisibilityController>();
        LevelSelect();
        LivesPanels();
        FacebookConnect();
        InviteFriends();
        Button("Back", null, "Back").onClick.AddListener(Add<ExitButton>("ExitButton").OnClick);
        MenuBar();
        ConnectionPanel();
    }

    /// <summary>The loot box view: every piece tagged LootBoxView, as resetView expects; hidden until a box opens.</summary>
    static GameObject LootBoxView(MapTheme theme)
    {
        var view = Add<LootBoxViewController>("LootBoxView");
        GameObject Piece(string name, params Type[] types)
        {
            var g = Obj(name, view.transform, types);
            g.tag = "LootBoxView";
            return g;
        }
        view.chest_closed = Sprite("ChestClosed");
        view.chest = Piece("Chest", typeof(SpriteRenderer), typeof(Animator), typeof(Chest));
        view.rays = Piece("Rays", typeof(SpriteRenderer), typeof(ChestRays));
        view.background = Piece("LootBoxBackground", typeof(SpriteRenderer));
        var close = Button("LootBoxClose", view.transform, "Close");
        close.tag = "LootBoxView";
        close.onClick.AddListener(theme.OnCloseLootBoxUIClick);
        view.button = close.gameObject;
        view.confetti = Piece("Confetti", typeof(ParticleSystem));
        view.ParticlesLeft = Piece("RewardParticlesLeft", typeof(Animator), typeof(RewardParticlesLeft));
        view.ParticlesMiddle = Piece("RewardParticlesMiddle", typeof(Animator), typeof(RewardParticlesMiddle));
        view.ParticlesRight = Piece("RewardParticlesRight", typeof(Animator), typeof(RewardParticlesRight));
        view.LastReward = Piece("LastReward", typeof(Animator), typeof(LastReward));
        view.LastReward.AddComponent<TMPro.TextMeshProUGUI>().text = "+3";
        view.gameObject.SetActive(false);
        return view.gameObject;
    }

    /// <summary>The lives timer, the lives-depleted panel and the store it may open.</summary>
    static void LivesPanels()
    {
        var timer = Obj("LivesTimer", null, typeof(RectTransform), typeof(Animator));
        Text("LivesTimerText", timer.transform);
        timer.AddComponent<LivesTimer>();
        var depleted = Panel<LivesDepletedPanel>("LivesDepletedPanel");
        Set(depleted, "refillLivesButton", Button("RefillLives", depleted.transform, "Refill"));
        Set(depleted, "closeButton", Button("LivesDepletedClose", depleted.transform, "Close"));
        Set(depleted, "timerText", Text("NextLife", depleted.transform));
        Set(depleted, "timerTextFlat", Text("NextLifeFlat", depleted.transform));
        var store = Panel<IAPController>("Store");
        store.Close = Button("StoreClose", store.transform, "Close");
        var purchaser = store.gameObject.AddComponent<IAPPurchaser>();
        foreach (var (size, price) in new[] { ("small", 0.99m), ("medium", 2.99m), ("large", 5.99m) })
        {
            var pack = Add<UnityEngine.Purchasing.IAPButton>("GemPack" + char.ToUpper(size[0]) + size.Substring(1), store.transform);
            pack.gameObject.AddComponent<TMPro.TextMeshProUGUI>().text = $"{size} gem pack {price}";
            (pack.productId, pack.price) = ("consumable.gempack." + size, price);
            pack.onPurchaseComplete.AddListener(purchaser.OnPurchaseCompleted);
            pack.onPurchaseFailed.AddListener(purchaser.OnPurchaseFailed);
        }
        Obj("Freeze", null, typeof(Animator), typeof(Image)).AddComponent<IAPLoadingPanel>().GetComponent<Image>().raycastTarget = false;
        var restore = Button("RestorePurchases", store.transform, "Restore purchases");
        restore.gameObject.SetActive(false);
        Set(store.gameObject.AddComponent<EnableOnIOS>(), "restoreButton", restore.gameObject);
    }

    /// <summary>The gem button that opens the store.</summary>
    static void GemButton(Transform parent) => Button("GemButton", parent, "+").gameObject.AddComponent<IAPDiamondButton>();

    /// <summary>The level panel: three sublevels, then the three topics of the one chosen, and reroll.</summary>
    static void LevelSelect()
    {
        var select = Panel<LevelSelectController>("LevelSelect");
        select.Animator = select.GetComponent<Animator>();
        select.Background = select.gameObject.AddComponent<ImageSpriteSwapper>();
        Swapper(select.Background, "Panel");
        select.BackgroundText = Colours(Text("LevelNumber", select.transform));
        select.Stars = Enumerable.Range(1, 3).Select(i => Swapper(Add<ImageSpriteSwapper>("SublevelStar" + i, select.transform), "Star")).ToArray();
        select.Levels = Enumerable.Range(1, 3).Select(i => SelectButton("Sublevel" + i, select.transform)).ToArray();
        select.SubLevelPanel = Obj("Topics", select.transform);
        select.SubLevels = Enumerable.Range(1, 3).Select(i => SelectButton("Topic" + i, select.SubLevelPanel.transform)).ToArray();
        var noCrozzle = Panel<NoCrozzlePanel>("NoCrozzlePanel");
        Text("NoCrozzleText", noCrozzle.transform, "No puzzles");
        noCrozzle.close = Button("NoCrozzleClose", noCrozzle.transform, "Close");
        noCrozzle.back = Button("NoCrozzleBack", noCrozzle.transform, "Back");
        select.NoCrozzlePanel = noCrozzle;
        select.RerollButton = Button("Reroll", select.transform, "Reroll");
        var reroll = select.RerollButton.gameObject.AddComponent<RerollController>();
        reroll.levelSelectPanel = select.Animator;
        select.RerollButton.onClick.AddListener(reroll.OnRerollClicked);
        select.RerollButton.gameObject.SetActive(false);
    }

    static ImageSpriteSwapper Swapper(ImageSpriteSwapper swapper, string sprite)
    {
        (swapper.Active, swapper.Inactive, swapper.Locked) = (Sprite(sprite + "On"), Sprite(sprite + "Off"), Sprite(sprite + "Locked"));
        return swapper;
    }

    static TextColorSwapper Colours(TMPro.TextMeshProUGUI text)
    {
        var swapper = text.gameObject.AddComponent<TextColorSwapper>();
        (swapper.Active, swapper.Inactive, swapper.Locked) = (Color.white, new Color(0.8f, 0.8f, 0.8f), new Color(0.5f, 0.5f, 0.5f));
        return swapper;
    }

    static LevelSelectButton SelectButton(string name, Transform parent)
    {
        var b = Add<LevelSelectButton>(name, parent);
        b.button = b.gameObject.AddComponent<Button>();
        b.background = b.GetComponent<Image>();
        Swapper(b.gameObject.AddComponent<ImageSpriteSwapper>(), "Button");
        b.text = Text(name + "Text", b.transform);
        Colours(b.text);
        b.star = Add<Image>(name + "Star", b.transform);
        b.starBackground = Swapper(Add<ImageSpriteSwapper>(name + "StarBack", b.transform), "StarBack");
        b.blocked = Add<Image>(name + "Blocked", b.transform);
        b.blocked.sprite = Sprite("Lock");
        b.blocked.gameObject.SetActive(false);
        b.Ribbon = Text(name + "Ribbon", b.transform);
        Colours(b.Ribbon);
        b.RibbonSpriteSwapper = Swapper(Add<ImageSpriteSwapper>(name + "RibbonBack", b.transform), "Ribbon");
        return b;
    }

    // ---- assets ----

    /// <summary>NoResourceLoader's inspector lists: map themes and the bundled puzzle sets of each locale.</summary>
    static void Resources(NoResourceLoader loader)
    {
        List<CrozzleBoard> Boards(string locale, string file) =>
            JsonConvert.DeserializeObject<List<CrozzleBoard>>(File.ReadAllText(Path.Combine(DataDir, "Valvirex", locale, file)));
        var locales = Directory.GetDirectories(Path.Combine(DataDir, "Valvirex")).Select(Path.GetFileName).ToList();
        Set(loader, "offlineValvirex", locales.Select(l =>
        {
            var data = ScriptableObject.CreateInstance<OfflineCrozzleData>();
            data.valvirex = Boards(l, "Offline.json");
            return new OfflinePair { Key = l, Value = data };
        }).ToList());
        Set(loader, "rerollValvirex", locales.Select(l =>
        {
            var data = ScriptableObject.CreateInstance<RerollValvirexData>();
            data.valvirex = Boards(l, "Reroll.json");
            return new RerollPair { Key = l, Value = data };
        }).ToList());
        Set(loader, "themes", Enumerable.Range(1, 9).Select(id => new ThemePair { Key = id.ToString(), Value = Theme(id) }).ToList());
    }

    static readonly Dictionary<int, GameSkin> themes = new Dictionary<int, GameSkin>();

    static GameSkin Theme(int id)
    {
        if (themes.TryGetValue(id, out var skin) && skin.MapPrefab) return skin;
        skin = ScriptableObject.CreateInstance<GameSkin>();
        skin.name = "Theme" + id;
        skin.Theme = Clip("ThemeMusic" + id);
        skin.Tile = Sprite("Tile" + id);
        skin.TileColor = Color.white;
        skin.MapPrefab = MapPrefab(id);
        return themes[id] = skin;
    }

    static GameObject redEyes;

    /// <summary>A map taller than the camera's view: child 0 holds its three levels (each with a collider), then its loot box.</summary>
    static GameObject MapPrefab(int id)
    {
        if (!redEyes)
        {
            redEyes = Runtime.Prefab("RedEyes");
            redEyes.AddComponent<SpriteRenderer>().sprite = Sprite("RedEyes");
            redEyes.AddComponent<MeshRenderer>().sortingOrder = 5;
            redEyes.AddComponent<MeshRendererSortingOrder>().Order = 5;
        }
        var map = Runtime.Prefab("Map" + id);
        map.transform.position = new Vector3(0, (id - 1) * 42, 0);
        var mc = map.AddComponent<MapController>();
        mc.id = id;
        mc.RedEyesPrefab = redEyes;
        (mc.CompletedSprite, mc.CompletedSpriteHard) = (Sprite("LevelGold"), Sprite("LevelGoldHard"));
        (mc.CurrentSprite, mc.CurrentSpriteHard) = (Sprite("LevelCurrent"), Sprite("LevelCurrentHard"));
        (mc.LockedSprite, mc.LockedSpriteHard) = (Sprite("LevelLocked"), Sprite("LevelLockedHard"));
        (mc.CompletedTextColor, mc.CurrentTextColor, mc.LockedTextColor) = (new Color(1, 0.8f, 0), new Color(0, 1, 1), new Color(0.5f, 0.5f, 0.5f));
        var levels = Obj("Levels", map.transform);
        for (int level = 1; level <= 3; level++)
        {
            int number = (id - 1) * 3 + level;
            var ui = Add<LevelUI>("Level" + number, levels.transform);
            ui.transform.localPosition = new Vector3(level % 2 == 0 ? 2 : -2, level * 14 - 20, 0);
            ui.ID = new LevelID(id, level);
            ui.LevelNumber = number;
            ui.gameObject.AddComponent<SpriteRenderer>();
            ui.gameObject.AddComponent<Animator>();
            ui.gameObject.AddComponent<BoxCollider2D>();
            Add<TMPro.TextMeshPro>("Number", ui.transform).text = number.ToString();
            var stars = Add<LevelUIStarContainer>("Stars", ui.transform);
            stars.transform.localPosition = new Vector3(0, -1, 0);
            stars.Stars = Enumerable.Range(1, 3).Select(i => Add<SpriteRenderer>("Star" + i, stars.transform)).ToList();
            stars.EmptyStars = Enumerable.Repeat(Sprite("StarEmpty"), 3).ToList();
            stars.GoldStars = Enumerable.Repeat(Sprite("StarGold"), 3).ToList();
            ui.StarsContainer = stars;
        }
        var box = Add<LootBoxUI>("LootBox" + id, map.transform);
        box.transform.localPosition = new Vector3(3, 4, 0);
        (box.map, box.level, box.sublevel) = (id, 2, 3);
        Set(box, "LootBoxID", $"BOX-{id}-2-3");
        box.gameObject.AddComponent<Animator>();
        box.gameObject.AddComponent<SpriteRenderer>().sprite = Sprite("LootBox");
        box.activeEffect = Obj("LootBoxGlow", box.transform);
        box.activeEffect.AddComponent<SpriteRenderer>().sprite = Sprite("Glow");
        box.activeEffect.SetActive(false);
        return map;
    }
}
