/*
 * Changes scenes in two steps through an intermediate loading scene. The static Load overloads
 * record the request and load the loading scene, where Awake fades out music and Start shows a
 * pulsing image and loads the request asynchronously. Static fields hold the request, so it
 * survives the scene switch.
 */
using System;
using UnityEngine;

public class LoadingScene : MonoBehaviour
{
        static private int s_SceneToLoad = -1;
        static private string s_SceneNameToLoad;

        public static void Load(string sceneName)
        {
            if (sceneName.Length != 0)
            {
                s_SceneNameToLoad = sceneName;
                Application.LoadLevel(loadingSceneName);
            }
        }

        public static void Load(int scene)
        {
            // Only valid build indices, 0 to levelCount minus one, are accepted.
            if (scene > -1 && scene < Application.levelCount)
            {
                s_SceneToLoad = scene;
                Application.LoadLevel(loadingSceneName);
            }
        }

        public static void Load()
        {
            Load(loadingSceneName);
        }

        const string loadingSceneName = "loading";
        const string defaultLevel = "MainMenu_PC";
        UISprite loadingScreen;

        public float greyValue = 0.5f;

        protected void Awake()
        {
            foreach (MusicHandler musicHandler in FindObjectsOfType(typeof(MusicHandler)))
            {
                musicHandler.FadeOutAndDestroy();
            }
        }

        protected void Start()
        {
            loadingScreen = UI.firstToolkit.addSprite("loading.png", 0, 0);
            // Max picks the larger ratio, so the image covers the whole screen and overflows in
            // the other dimension.
            float scale = Mathf.Max(Screen.width / loadingScreen.width, Screen.height / loadingScreen.height);
            loadingScreen.setSize(loadingScreen.width * scale, loadingScreen.height * scale);
            loadingScreen.positionCenter();
            AnimateLoadingScreen();

            // Unpauses audio and resets the time scale so the next scene does not start frozen.
            AudioListener.pause = false;
            Time.timeScale = 1;
            GC.Collect();

            // A name takes priority over an index. Each is cleared after use, so a later visit
            // without a request falls back to defaultLevel.
            if (!String.IsNullOrEmpty(s_SceneNameToLoad))
            {
                Application.LoadLevelAsync(s_SceneNameToLoad);
                s_SceneNameToLoad = null;
            }
            else if (s_SceneToLoad > -1)
            {
                Application.LoadLevelAsync(s_SceneToLoad);
                s_SceneToLoad = -1;
            }
            else
            {
                Application.LoadLevelAsync(defaultLevel);
            }
        }

        private void AnimateLoadingScreen()
        {
            UIAnimation anim = new UIAnimation(loadingScreen, 2.0f, UIAnimationProperty.Tint, Color.white, new Color(greyValue, greyValue, greyValue), Easing.Sinusoidal.easeInOut, true);
            anim.autoreverse = true;
            // Re-arming from onComplete loops the white-to-grey pulse for as long as the scene
            // lives.
            anim.onComplete = AnimateLoadingScreen;
            StartCoroutine(anim.animate());
        }
}
