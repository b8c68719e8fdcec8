/*
 * Writes values into the settings reached through base.Cache(): one number per named ValueRange,
 * keyed by a Messages2.vd() prefix plus the range's DisplayName, and the current contact id under
 * Messages2.vD(). Start saves every range from base.Context().Store.Section2().GetItem(),
 * subscribes to setting changes and writes the current contact id once. Refresh saves every range
 * again, and OnCreated saves a single range when a matching creation event arrives. Stop must run
 * to remove the handler that Start added. Of the six fields, only the settings manager is used
 * here, read through AppContext().
 */
using App.Scenery;
using App.Threading;
using App.Views;
using Configuration;
using Core;
using Game2;
using Handlers;
using Nodes;
using Sessions;
using Text2;

namespace App.Actions
{
    /// <summary>
    /// ステートと連絡先 ID の保存に使用するコントローラです。
    /// </summary>
    public sealed class ContactPresenter : TrackerBase
    {
        /// <summary>
        /// アセットローダープロパティです。
        /// </summary>
        private AssetLoader contacts;

        /// <summary>
        /// ステートコンテナプロパティです。
        /// </summary>
        private ValueStore<QuantifiedNode, ButterflyBody> fields;

        /// <summary>
        /// カメラレイヤープロパティです。
        /// </summary>
        private CameraLayers bindings;

        /// <summary>
        /// 設定マネージャプロパティです。
        /// </summary>
        private SettingsManager settings;

        /// <summary>
        /// ルックアッププロパティです。
        /// </summary>
        private GJ lookups;

        /// <summary>
        /// ウィジェットマネージャプロパティです。
        /// </summary>
        private WidgetManager catalog;

        /// <summary>
        /// コントローラの Id プロパティです。
        /// </summary>
        public static readonly string ContactServiceName = ServiceLocator<TrackerBase>.A(typeof(ContactPresenter));

        /// <summary>
        /// アセットローダーのゲッターです。
        /// </summary>
        /// <returns>アセットローダー</returns>
        public AssetLoader Store()
        {
            return contacts;
        }

        /// <summary>
        /// アセットローダーのセッターです。
        /// </summary>
        /// <param name="value">アセットローダー</param>
        public void SetContacts(AssetLoader value)
        {
            contacts = value;
        }

        /// <summary>
        /// ステートコンテナのゲッターです。
        /// </summary>
        /// <returns>ステートコンテナ</returns>
        public ValueStore<QuantifiedNode, ButterflyBody> Context()
        {
            // Hides the base Context(); the saving code calls base.Context() explicitly, so the
            // store set through SetFields is not what Start and Refresh enumerate.
            return fields;
        }

        /// <summary>
        /// ステートコンテナのセッターです。
        /// </summary>
        /// <param name="value">ステートコンテナ</param>
        public void SetFields(ValueStore<QuantifiedNode, ButterflyBody> value)
        {
            fields = value;
        }

        /// <summary>
        /// カメラレイヤーのゲッターです。
        /// </summary>
        /// <returns>カメラレイヤー</returns>
        public CameraLayers Cache()
        {
            // Hides the base Cache(); values are written through base.Cache(), not through the
            // layers set here.
            return bindings;
        }

        /// <summary>
        /// カメラレイヤーのセッターです。
        /// </summary>
        /// <param name="value">カメラレイヤー</param>
        public void SetBindings(CameraLayers value)
        {
            bindings = value;
        }

        /// <summary>
        /// 設定マネージャのゲッターです。
        /// </summary>
        /// <returns>設定マネージャ</returns>
        public SettingsManager AppContext()
        {
            // The settings manager is exposed under this name, and Start, Stop and
            // OnSettingChanged all reach it through this method rather than the field.
            return settings;
        }

        /// <summary>
        /// 設定マネージャのセッターです。
        /// </summary>
        /// <param name="value">設定マネージャ</param>
        public void SetStore(SettingsManager value)
        {
            settings = value;
        }

        /// <summary>
        /// ルックアップのゲッターです。
        /// </summary>
        /// <returns>ルックアップ</returns>
        public GJ Lookups()
        {
            return lookups;
        }

        /// <summary>
        /// ルックアップのセッターです。
        /// </summary>
        /// <param name="value">ルックアップ</param>
        public void SetLookups(GJ value)
        {
            lookups = value;
        }

        /// <summary>
        /// ウィジェットマネージャのゲッターです。
        /// </summary>
        /// <returns>ウィジェットマネージャ</returns>
        public WidgetManager Catalog()
        {
            return catalog;
        }

        /// <summary>
        /// ウィジェットマネージャのセッターです。
        /// </summary>
        /// <param name="value">ウィジェットマネージャ</param>
        public void SetCatalog(WidgetManager value)
        {
            catalog = value;
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public override void Start()
        {
            base.Start();
            foreach (ValueRange range in base.Context().Store.Section2().GetItem())
            {
                // Passing null makes SaveState compute each state from base.Context().Pages()
                // instead of taking one from an event.
                SaveState(range, null);
            }
            // The direct call below writes the contact id already held at start, and the
            // subscription writes it again on later changes; OnSettingChanged ignores its value
            // argument, so null is fine.
            AppContext().AddSettingChanged(OnSettingChanged);
            OnSettingChanged(Life.Model.Setting.ContactId, null);
        }

        /// <summary>
        /// 終了処理を行います。
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing first stops the settings manager from calling back into this instance
            // once it is stopped.
            AppContext().RemoveSettingChanged(OnSettingChanged);
            base.Stop();
        }

        /// <summary>
        /// 各ステートを保存し直します。
        /// </summary>
        public override void Refresh()
        {
            // The same full pass as Start, run before the base refresh.
            foreach (ValueRange range in base.Context().Store.Section2().GetItem())
            {
                SaveState(range, null);
            }
            base.Refresh();
        }

        internal void HandleZoom(float zoom)
        {

        }

        protected override void OnCreated(ObjectContext.ChangeArgs args)
        {
            // Only StatisticsRecord entries in mode Keycode.Kd are saved; State must hold a boxed
            // long, since unboxing any other type throws InvalidCastException, and it is stored
            // as-is instead of being recomputed.
            if (args.EntryType == typeof(StatisticsRecord) && args.Mode == Keycode.Kd)
            {
                SaveState(args.Target.GetNode() as ValueRange, (long)args.State);
            }
        }

        protected override void OnUpdated(ObjectContext.ChangeArgs args)
        {

        }

        protected override void OnDeleted(ObjectContext.ChangeArgs args)
        {

        }

        /// <summary>
        /// 連絡先 ID が更新されたときに保存します。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">バリュー</param>
        private void OnSettingChanged(Life.Model.Setting key, object value)
        {
            // Every other key returns here, so this handler can stay subscribed to all setting
            // changes.
            if (Life.Model.Setting.ContactId != key)
            {
                return;
            }
            // The id is reread from the settings manager and written with an as-string cast, so a
            // non-string value is written as null.
            if (base.Cache() != null && AppContext() != null)
            {
                base.Cache().GetSettings().SetValue(Messages2.vD(), AppContext().GetValue(Life.Model.Setting.ContactId) as string);
            }
        }

        /// <summary>
        /// ステートの値を保存します。
        /// </summary>
        /// <param name="range">ステート</param>
        /// <param name="value">状態</param>
        private void SaveState(ValueRange range, long? value = null)
        {
            // range must be a RequirementNode or the cast throws; ranges with a null or empty
            // DisplayName are skipped because the name forms the key.
            if (!string.IsNullOrEmpty(((RequirementNode)range).DisplayName))
            {
                // A value passed in by OnCreated wins; otherwise the state comes from
                // base.Context().Pages().SetHandle(range).
                long state = value ?? base.Context().Pages().SetHandle(range);
                // For example, a DisplayName of "Hp" gives the key Messages2.vd() followed by
                // "Hp".
                string key = Messages2.vd() + ((RequirementNode)range).DisplayName;
                base.Cache().GetSettings().SetValue(key, state);
            }
        }
    }
}
