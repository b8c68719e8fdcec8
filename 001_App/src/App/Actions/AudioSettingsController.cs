using System.Collections.Generic;

using App.Scenes;
using App.Threading;
using App.Views;
using Configuration;
using Life.Model;
using Views;

namespace App.Actions
{
    /// <summary>
    /// Audio controller. Use this one to manage all music and
    /// sound effect options.
    /// </summary>
    public sealed class AudioSettingsController : IPlayfieldListener
    {
        #region Private Fields

        private readonly ISession session;
        private readonly string uiManagerPath;

        #endregion

        #region Private    Fields
        private UnityEngine.GameObject uiManager;
        private LifeViewMonoBehaviour.AudioToolkitSettingBase    audioSettings;
        private IStreamReader               uiManagerRef;
        #endregion

        public AudioSettingsController(ISession session, string uiManagerPath)
        {
            this.uiManagerPath = uiManagerPath;
            this.session = session;
        }

        #region Public Methods

        /// <summary>
        /// Registers for setting changes and loads the UI manager holding the
        /// audio settings.
        /// </summary>
        internal void Load()
        {
            // Register for settings change in order to react on audio parameters changing.
            this.session.GetName().AppContext().AddSettingChanged(new SettingsManager.SettingChangedHandler(this.SettingChange));
            // BoxSettingsChange runs when the settings are loaded as a whole, not per setting.
            this.session.GetName().AppContext().AddSettingsLoaded(new SettingsManager.SettingsLoadedHandler(this.BoxSettingsChange));

            // Load base UiManager.
            this.uiManagerRef = this.session.GetName().Store().LoadAsset<UnityEngine.GameObject>(
                this.uiManagerPath, new Callback<UnityEngine.GameObject>(this.LoadedUiManager), false);
        }

        /// <summary>
        /// Unregisters from setting changes and releases the UI manager.
        /// </summary>
        internal void Unload()
        {
            // New delegates for the same instance methods compare equal to the ones added in Load,
            // so these remove those handlers.
            this.session.GetName().AppContext().RemoveSettingChanged(new SettingsManager.SettingChangedHandler(this.SettingChange));
            this.session.GetName().AppContext().RemoveSettingsLoaded(new SettingsManager.SettingsLoadedHandler(this.BoxSettingsChange));

            // A load still pending is released first. The instantiated manager is destroyed after
            // that.
            this.UnloadResource();
            this.CleanupAudioSettings();
        }
        #endregion

        #region Private/Protected Methods
        private void LoadedUiManager(Dictionary<string, UnityEngine.GameObject> gameObjects, params object[] p)
        {
            // The load reference is cleared once loading completes, so Unload does not release it
            // a second time.
            this.uiManagerRef = null;
            var e = gameObjects.GetEnumerator();
            // Only the first loaded object is instantiated. An empty result leaves audioSettings
            // null, and the listener is attached to the session either way.
            if(e.MoveNext())
            {
                this.uiManager = UnityEngine.GameObject.Instantiate(e.Current.Value) as UnityEngine.GameObject;
                this.audioSettings = this.uiManager.GetComponent<LifeViewMonoBehaviour.AudioToolkitSettingBase>();
                this.SetupAudioSetting();
            }

            this.session.Attach(this);
        }

        private void CleanupAudioSettings()
        {
            if(null != this.uiManager)
            {
                // All audio is stopped before the object holding the audio settings is destroyed.
                AudioController.StopAll();

                UnityEngine.GameObject.Destroy(this.uiManager);

                this.uiManager = null;
                this.audioSettings = null;
            }
        }

        private void UnloadResource()
        {
            if(null != this.uiManagerRef)
            {
                this.uiManagerRef.ReadLine(true);
                this.uiManagerRef = null;
            }
        }

        /// <summary>
        /// Called when a setting changes. If the setting that changed is an
        /// audio toggle the audio options are set up again.
        /// </summary>
        /// <param name="setting">Setting that changed.</param>
        /// <param name="oldValue">Old setting's value.</param>
        private void SettingChange(Setting setting, object oldValue)
        {
            // Only the two toggles trigger a reapply. Nothing happens until the audio settings
            // have loaded.
            if(Setting.AudioMusicToggle == setting || Setting.AudioEffectsToggle == setting)
            {
                if(null != this.audioSettings){
                    this.SetupAudioSetting();
                }
            }
        }

        private void BoxSettingsChange(ICollection<Setting> pKeys){
            bool state_music = (bool)this.session.GetName().AppContext().GetValue(Setting.AudioMusicToggle);
            // After a bulk load with music switched off, playback is stopped.
            if(state_music == false){
                this.session.GetName().Lookups().StopAll();
            }
        }

        /// <summary>
        /// Sets the audio toolkit options ot their initial values. This call is
        /// necessary to ensure a consistent audio option.
        /// </summary>
        private void SetupAudioSetting()
        {
            this.SetupMusic();
            this.SetupEffect();
        }

        private void SetupMusic()
        {
            if(null != this.audioSettings)
            {
                bool mute = (bool)this.session.GetName().AppContext().GetValue(Setting.AudioMusicToggle);
                // When the toggle is true the stored music volume applies, otherwise 0. Music is
                // started only when the toggle is true and nothing is playing.
                float volume = mute ? (float)this.session.GetName().AppContext().GetValue(Setting.AudioMusicVolume) : 0.0f;

                this.session.GetName().Lookups().SetVolume(this.audioSettings.MusicCategoryID, volume);

                if(mute == true && false == this.session.GetName().Lookups().IsPlaying())
                {
                    this.session.GetName().Lookups().Play ();
                }
            }
        }

        private void SetupEffect()
        {
            if(null != this.audioSettings)
            {
                // The effects volume is the stored volume when the effects toggle is true,
                // otherwise 0.
                float uiSound = (bool)this.session.GetName().AppContext().GetValue(Setting.AudioEffectsToggle)
                    ? (float)this.session.GetName().AppContext().GetValue(Setting.AudioEffectsVolume)
                    : 0.0f;

                this.session.GetName().Lookups().SetVolume(this.audioSettings.EffectsCategoryID, uiSound);
            }
        }
        #endregion
    }
}
