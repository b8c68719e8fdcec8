/*
 * Puts a loading screen prefab on screen for the loader keyed by GameLoaderBrick.LoaderKey and
 * destroys it when that loader reports completion. Init must run before OnAwake, because OnAwake
 * reads loader settings once it finds the prefab's IUnityLoadingScreen. OnAwake then caches the
 * step label and indicator transforms. Step callbacks grow or edit the step label character by
 * character. If the prefab, the instance or the component is missing, loadingScreen and stepsLabel
 * stay null and later callbacks skip their UI work.
 */
namespace App.Scenery
{
    using global::Algorithms;
    using global::Text2;
    using global::Life.Unity.Application;
    using global::Life.Model;
    using global::UnityEngine;

    public sealed class LoadingScreenBrick : global::Life.Unity.Application.UnityLoaderBrickBase
    {
        private global::IUnityLoadingScreen loadingScreen;

        private global::Life.Unity.Application.UnityLoader loader;

        /// <summary>
        /// Static: all instances share these three transforms. Each OnAwake that finds the
        /// loading-screen component overwrites them, with null when no child has the matching name.
        /// </summary>
        private static global::UnityEngine.Transform indicatorRoot;

        private static global::UnityEngine.Transform enabledIndicator;

        private static global::UnityEngine.Transform disabledIndicator;

        private global::UILabel stepsLabel;

        public override void Init(global::Life.Unity.Application.UnityLoader unityLoader)
        {
            loader = unityLoader;
        }

        public override void OnAwake()
        {
            global::UnityEngine.Object prefab = global::UnityEngine.Resources.Load(Messages2.uB());
            if (null != prefab)
            {
                global::UnityEngine.GameObject instance = global::UnityEngine.Object.Instantiate(prefab) as global::UnityEngine.GameObject;
                if (null != instance)
                {
                    loadingScreen = instance.GetComponent(typeof (global::IUnityLoadingScreen)) as global::IUnityLoadingScreen;
                    if (loadingScreen != null)
                    {
                        // Sets progress to 0.5 as soon as the screen is found, before any
                        // OnUpdateLoadingProgress call.
                        loadingScreen.SetProgress(0.5f);
                        // Relies on Init having set loader. A missing or non-string setting gives
                        // null, and an empty one stays empty without the prefix; either way, the
                        // matching labels receive that value.
                        System.String contact = loader.SettingsLookup.GetValue(Setting.ContactId) as System.String;
                        if (!System.String.IsNullOrEmpty(contact))
                        {
                            contact = Messages2.ub() + contact;
                        }

                        // The true argument includes inactive children, so labels on disabled
                        // objects are updated too.
                        UILabel[] labels = instance.GetComponentsInChildren<UILabel>(true);
                        foreach (UILabel current in Enumerables.H(labels, (UILabel label) => System.String.Equals(label.name, Messages2.uC())))
                        {
                            current.text = contact;
                        }

                        stepsLabel = Enumerables.C(instance.GetComponentsInChildren<UILabel>(true), (UILabel label) => System.String.Equals(label.name, Messages2.uc()));
                        if (null != stepsLabel)
                        {
                            stepsLabel.text = System.String.Empty;
                        }

                        indicatorRoot = Enumerables.C(instance.GetComponentsInChildren<Transform>(true), (Transform item) => System.String.Equals(item.name, Messages2.uD()));
                        enabledIndicator = Enumerables.C(instance.GetComponentsInChildren<Transform>(true), (Transform item) => System.String.Equals(item.name, Messages2.ud()));
                        if (null != enabledIndicator)
                        {
                            enabledIndicator.gameObject.SetActive(false);
                        }

                        disabledIndicator = Enumerables.C(instance.GetComponentsInChildren<Transform>(true), (Transform item) => System.String.Equals(item.name, Messages2.uE()));
                        if (null != disabledIndicator)
                        {
                            disabledIndicator.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Appends the value of Messages2.cU() once per registration, building the string that
        /// OnUnregisterLoadingStep edits by position.
        /// </summary>
        public override void OnRegisterLoadingStep(System.Int64 step)
        {
            if (null != stepsLabel)
            {
                stepsLabel.text += Messages2.cU();
            }
        }
        
        public override void OnUnregisterLoadingStep(System.Int64 step)
        {
            if (null != stepsLabel)
            {
                // Steps are 1-based: step n maps to character index n-1, so step must be at least
                // 1. With a text of length 3, step 2 rewrites index 1 to ':', while step 5 (index
                // 4) is past the end and appends Messages2.DJ() instead. Index n-1 lines up with
                // step n only if each value appended on registration is one character long.
                if (step - 1L >= stepsLabel.text.Length)
                {
                    stepsLabel.text += Messages2.DJ();
                }
                else
                {
                    // A string cannot be edited in place, so the character array from
                    // Enumerables.I is changed and turned into a new string.
                    System.Char[] text = Enumerables.I(stepsLabel.text);
                    text[step - 1L] = ':';
                    stepsLabel.text = new System.String(text);
                }
            }
        }
        
        public override void OnUpdateLoadingProgress(System.String key, System.Single progress)
        {
            // Progress reported under any other loader key is ignored.
            if (key != GameLoaderBrick.LoaderKey)
            {
                return;
            }

            if (loadingScreen != null)
            {
                loadingScreen.SetProgress(progress);
            }
        }
        
        public override System.Boolean OnLoaded(System.String key)
        {
            if (key != GameLoaderBrick.LoaderKey)
            {
                return false;
            }

            // Clearing the field turns later progress updates for this key into no-ops. The key
            // still returns true even if the screen was already destroyed or never created.
            if (loadingScreen != null)
            {
                loadingScreen.Destroy();
                loadingScreen = null;
            }

            return true;
        }
    }
}
