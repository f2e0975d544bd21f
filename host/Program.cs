// The start: does the Unity player's part and no more. It registers the builders of the game's two scenes,
// loads scene 0 and runs the frame loop, at the player's rate, until the game quits or for the number of frames given as the first argument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using ZallaVan;
using static Prefabs;

public static class Program
{
    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        // The data shipped with the game (asset bundles as folders) sits beside the program.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH")))
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));

        // The game's servers run on this machine: each server setting left unset points at one local server (SERVER_ROOT).
        // Without SERVER_ROOT, the start brings its own: the servers' stand-in, in this process, at the default root.
        string server = Environment.GetEnvironmentVariable("SERVER_ROOT");
        GameServer.Server standIn = null;
        if (string.IsNullOrEmpty(server))
        {
            server = "http://localhost:8080/";
            try { standIn = new GameServer.Server(server); Console.WriteLine("Host: the game's servers' stand-in listens at " + server); }
            catch (System.Net.HttpListenerException e) { Console.WriteLine("Host: the game's servers' stand-in could not listen at " + server + ": " + e.Message); }
        }
        foreach (var (name, path) in new[] { ("GAME_SERVER_URL", ""), ("GAME_SERVER_UPLOAD_URL", "upload"), ("ADJUST_URL", "adjust/"), ("ADJUST_IMPRESSION_URL", "adjust/impression/"),
            ("LOGIN_SERVER_LOGIN", "login"), ("LOGIN_SERVER_REST", "rest"), ("CONFIG_SERVER", "misc_web_server/configs"), ("TRACKING_SERVER", "track"),
            ("ASSETS_SERVER", ""), ("CDN_SERVER", ""), ("QUESTS_SERVER", ""), ("QUESTS_CDN_SERVER", ""), ("ONLINE_DICTIONARY_SERVER", ""), ("DICTIONARY_SERVER", ""), ("IMAGES_SERVER", ""), ("VERSUS_STATS_SERVER", ""),
            ("PIPELINE_SERVER", "pipeline"), ("API_SERVER", "api/rest"), ("FRIENDS_SYNC_SERVER", "friends/rest"), ("UPLOADS_SERVER", "uploads/upload"), ("AD_SIGNATURE_SERVER", "skads/sign") })
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name))) Environment.SetEnvironmentVariable(name, server + path);
        // The platform store's price list: each of the game's products at the price its own package data holds ("id:$price:...").
        foreach (var table in new[] { "coinPacksV2", "coinPacksV3", "subscriptionPacks" })
            foreach (var pack in (string[])typeof(IAPManager).GetField(table, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                UnityEngine.Purchasing.TestStore.Prices[pack.Split(':')[0]] = pack.Split(':')[1];

        RegisterScenes();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // A player's frames come at their real rate: one a frame's step of real time, so the game's clock keeps to the wall clock.
        FrameLoop.RealRate = true;
        int ran = FrameLoop.Run(frames);
        Console.WriteLine("Host: " + ran + " frames run" + (FrameLoop.HasQuit ? ", the game quit." : "."));
        standIn?.Dispose();
        return 0;
    }

    // The builders of the game's scenes and of the prefabs the start loads, as the player's build holds them.
    public static void RegisterScenes()
    {
        Prefabs.Register();
        AssetBundle.RegisterPrefab("GameActionsExecutor", go => Add<GameActionExecutor>(go).seqList = new List<GameActionSequenceScriptableObject>(AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "common")).LoadAllAssets<GameActionSequenceScriptableObject>()));
        UnityEngine.SceneManagement.SceneManager.Register("Splash", 0, BuildSplash);
        UnityEngine.SceneManagement.SceneManager.Register("LoginScene", 1, BuildLoginScene);
    }

    // Scene 0: the splash. Scene loads LoginScene once the splash panel reports its animation complete;
    // the stand-in plays no clips, so the panel carries the game's clip-less SplashAnimationStatic.
    static void BuildSplash()
    {
        var root = Root("Splash");
        var scene = Add<Scene>(root);
        scene.tipsText = Add<TMPro.TextMeshProUGUI>(Child("TipsText", root));
        var panel = Child("SplashAnimationPanel", root, false);
        Add<SplashAnimationStatic>(panel);
        Set(scene, "splashAnimationPanel", panel);
        Set(scene, "loadingPanel", Child("LoadingPanel", root, false));
        Set(scene, "screenTransform", Child("Screen", root).transform);
        root.SetActive(true);
    }

    // LoginScene: the scene-level components the code reads through `instance` and that no code creates.
    static void BuildLoginScene()
    {
        var camera = Root("Main Camera");
        camera.tag = "MainCamera";
        Add<Camera>(camera);
        Add<CameraScale>(camera);
        var mainCanvas = CanvasRoot("Canvas");
        var animatingCanvas = CanvasRoot("AnimatingCanvas");
        var popupCanvas = CanvasRoot("PopupCanvas");
        var tweenedCanvas = CanvasRoot("TweenedCanvas");
        var unstretchedTweenedCanvas = CanvasRoot("UnstretchedTweenedCanvas");
        var unstretchedPopupCanvas = CanvasRoot("UnstretchedPopupCanvas");
        var eventSystem = Root("EventSystem");
        Add<UnityEngine.EventSystems.EventSystem>(eventSystem);

        // Awake order: the loaders and services first, the controllers that read them last.
        var roots = new List<GameObject> { camera, mainCanvas, animatingCanvas, popupCanvas, tweenedCanvas, unstretchedTweenedCanvas, unstretchedPopupCanvas, eventSystem };
        GameObject Single<T>() where T : MonoBehaviour { var go = Root(typeof(T).Name); Add<T>(go); roots.Add(go); return go; }

        Single<WarsAssetLoader>();
        Single<ConnectionWrapper>();
        Single<Track>();
        Single<TimeManager>();
        Single<IntentReceiver>();
        Single<NativeCallbackManager>();
        Single<FirebaseDynamicLink>();
        Single<FaceBookInitializer>();
        Single<FirebaseNotificationInitializer>();
        Single<FirebaseDB>();
        Single<AdjustWrapper>();
        var adNetwork = Single<AdNetwork>().GetComponent<AdNetwork>();
        adNetwork.topAdBannerBG = Child("TopAdBannerBG", mainCanvas, false);
        Set(adNetwork, "_scripatableObject", new AssetBundleReference<AdNetworkConfigScripatableObject> { BundleName = WarsAssetLoader.CONTENT_ASSET_BUNDLE, AssetName = "AdNetworkConfig" });
        var sound = Single<SoundController>().GetComponent<SoundController>();
        sound.soundSource = Add<AudioSource>(sound.gameObject);
        sound.soundSourceBackground = Add<AudioSource>(sound.gameObject);
        Single<KeyboardController>();
        Single<WELRERENThemeEngine>();
        Single<WeeklyQuests>();
        Single<UserObjectLoader>();
        Single<LocalNotifHandler>();
        Single<LoadImage>();
        Single<ContactManager>();
        Single<BroadcastController>();
        var training = Single<ResponseTimeTraining>();
        Prefabs.Blank(training, typeof(ResponseTimeTraining));
        Single<ActionSequenceManager>();
        Single<AppleSignIn>();
        var ftue = Single<FTUE>();
        Prefabs.Blank(ftue, typeof(FTUE));
        Single<Managers>();

        // The screen manager is a UI object: its Start moves it under the main canvas, and banners offset its rect.
        var screensObject = Root("ScreenManager");
        screensObject.AddComponent<RectTransform>();
        var screens = Add<ScreenManager>(screensObject);
        roots.Add(screensObject);
        Set(screens, "popupCanvas", popupCanvas.transform);
        Set(screens, "tweenedCanvas", tweenedCanvas.transform);
        Set(screens, "unstrechedtweenedCanvas", unstretchedTweenedCanvas.transform);
        Set(screens, "unstrechedPopupCanvas", unstretchedPopupCanvas.transform);
        var background = Child("FullScreenBackground", mainCanvas, false);
        Set(screens, "FullScreenBackground", Add<WELREREN.WELRERENImage>(background));
        Set(screens, "FullScreenBackgroundGradient", Add<WELREREN.WELRERENGradient>(background));

        var ui = Single<UIController>().GetComponent<UIController>();
        ui.mainCamera = camera;
        ui.mainCanvas = mainCanvas;
        ui.animatingCanvas = animatingCanvas;
        ui.eventSystem = eventSystem;
        ui.homeCanvas = Child("HomeCanvas", mainCanvas);
        ui.loadingIconScreen = Child("LoadingIconScreen", mainCanvas, false);
        Add<WELREREN.WELRERENImage>(ui.loadingIconScreen);
        Add<WELREREN.WELRERENGradient>(ui.loadingIconScreen);
        Add<SpinnerLoading>(ui.loadingIconScreen);
        ui.loadingAnimationPanel = Child("LoadingAnimationPanel", mainCanvas, false);
        ui.notifPanel = Child("NotifPanel", mainCanvas);
        ui.notifPanelComp = (NotifPanel)Prefabs.Blank(ui.notifPanel, typeof(NotifPanel));
        ui.loadingText = Add<WELREREN.WELRERENText>(Child("LoadingText", ui.loadingIconScreen));

        foreach (var go in roots) go.SetActive(true);
    }

    // A scene object is built inactive, so no Awake runs until the whole scene is wired, as when Unity loads a scene.
    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject CanvasRoot(string name)
    {
        var go = Root(name);
        go.AddComponent<RectTransform>();
        Add<Canvas>(go);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component
    {
        var c = go.AddComponent<T>();
        if (c.GetType().Assembly != typeof(Component).Assembly) Prefabs.Fill(c, go, 0, false);
        return c;
    }
}
