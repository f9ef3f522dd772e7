/*
 * Persistent singleton that moves between scenes through a Loading scene, hidden behind screen
 * fades. LoadScene fades out and opens the Loading scene. Each sceneLoaded reruns InitializeScene,
 * which fades in. The fade-in callback then starts the async load of the requested scene, runs the
 * optional job, and fades out before activation. The first initialisation also logs the app launch
 * and activates the Facebook SDK.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingController : Singleton<LoadingController> {
    private static readonly string DefaultScene = SceneName.Login;
    private const float ReadyToActivate = 0.9f;

    private string requestedScene;
    private IEnumerator requestedJob;

    private ScreenFade screenFade;

    #region UnityMessages

    private void Start() {
        DontDestroyOnLoad(gameObject);
        screenFade = GetComponentInChildren<ScreenFade>();
        SceneManager.sceneLoaded += OnSceneLoaded;
        InitializeScene();
    }

    #endregion

    #region Public

    public void LoadScene(string sceneName, IEnumerator job = null) {
        requestedScene = sceneName;
        requestedJob = job;
        screenFade.FadeOut(LoadLoadingScene);
    }

    #endregion

    #region Private

    private void InitializeScene() {
        // Opening the Loading scene with nothing requested, such as at startup, falls back to the
        // login scene.
        if (SceneManager.GetActiveScene().name == SceneName.Loading && string.IsNullOrEmpty(requestedScene)) {
            requestedScene = DefaultScene;
        }
        if (!GlobalController.HasLaunched) {
            AnalyticsController.LogEventAppLaunch();
            GlobalController.HasLaunched = true;
            if (Facebook.Unity.FB.IsInitialized) {
                Facebook.Unity.FB.ActivateApp();
            } else {
                //Handle FB.Init
                Facebook.Unity.FB.Init(() => {
                    Facebook.Unity.FB.ActivateApp();
                });
            }
        }
        screenFade.FadeIn(OnFadeIn);
    }

    private IEnumerator LoadingCoroutine() {
        var operation = SceneManager.LoadSceneAsync(requestedScene);
        // Cleared before yielding so that when the target scene loads, OnFadeIn finds nothing and
        // no second load starts.
        requestedScene = null;
        operation.allowSceneActivation = false;
        if (requestedJob != null) {
            yield return requestedJob;
            requestedJob = null;
        }
        // With activation held back, Unity stops async progress at 0.9, so this waits until the
        // scene is ready to activate rather than fully loaded.
        while (operation.progress < ReadyToActivate) {
            yield return null;
        }
        screenFade.FadeOut(() => operation.allowSceneActivation = true);
    }

    private void LoadLoadingScene() {
        SceneManager.LoadSceneAsync(SceneName.Loading);
    }

    #endregion

    #region EventHandling

    private void OnFadeIn() {
        if (!string.IsNullOrEmpty(requestedScene)) {
            StartCoroutine(LoadingCoroutine());
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
        InitializeScene();
    }

    #endregion
}
