/*
 * Hosts a widget window whose behaviour comes from a WidgetSettings value given at construction.
 * Data sets passed to QueueDataSet go straight to the view's IDialogueTriggers component once a
 * view exists, and until then they are buffered in a list. NotifyReady flushes that buffer,
 * applies the title, sprite and TargetParent settings to the view, and only then lets the base
 * class finish. Events and the back action reach the settings callback before the base class
 * handles them.
 */
using System.Collections.Generic;

namespace AnimationData
{
    public class WidgetWindowHost : Nodes.SceneLoader
    {
        protected readonly string Title;

        /// <summary>
        /// Pairs a button category and payload with a sprite name; NotifyReady reads SpriteName
        /// from the settings sequence.
        /// </summary>
        public struct SpriteTarget
        {
            public Game2.ButtonAction Category;
            public Core.PropertyBag Payload;
            public string SpriteName;
        };

        /// <summary>
        /// Construction-time options. Any member may be left null, and a null member skips its
        /// step.
        /// </summary>
        public struct WidgetSettings
        {
            public string TargetParent;
            public Core.PropertyBag InitialData;
            public System.Action<object, Game2.PayloadEventArgs> OnEvent;
            public IEnumerable<SpriteTarget> SpriteSettings;
        };

        private readonly WidgetSettings _properties;

        /// <summary>
        /// Holds data sets queued before a view exists, in arrival order, until NotifyReady hands
        /// them to the triggers component.
        /// </summary>
        private readonly List<Life.Unity.Model.ViewCustomDataSet> views = new List<Life.Unity.Model.ViewCustomDataSet>();

        public WidgetWindowHost(
            App.Actions.ContactPresenter presenter, 
            string name, 
            WidgetSettings settings) : base(presenter, name)
        {
            this._properties = settings;

            if (this._properties.InitialData != null)
            {
                this.ApplyParameters(this._properties.InitialData);
            }
        }

        public override void Dispose()
        {
            // The window component is used only when a view was created; base disposal always
            // runs.
            if (((App.Actions.WidgetBase)this).View() != null)
            {
                ((App.Actions.WidgetBase)this).View().WindowComponent().B();
            }

            base.Dispose();
        }

        public void QueueDataSet(Life.Unity.Model.ViewCustomDataSet data)
        {
            // With a live view the data set is delivered at once. If the view has no
            // IDialogueTriggers component, the data set is dropped rather than buffered.
            if (((App.Actions.WidgetBase)this).View() != null)
            {
                Game2.IDialogueTriggers triggers = ((App.Actions.WidgetBase)this).View().FindComponent<Game2.IDialogueTriggers>(false) as Game2.IDialogueTriggers;

                if (triggers != null)
                {
                    triggers.A(data);
                }
            }
            else
            {
                this.views.Add(data);
            }
        }

        protected override void NotifyReady()
        {
            if (!string.IsNullOrEmpty(this.Title))
            {
                Game2.GD titleLabel = ((App.Actions.WidgetBase)this).View().FindComponent<Game2.GD>(false) as Game2.GD;

                if (titleLabel != null)
                {
                    titleLabel.A(this.Title);
                }
            }

            // If the triggers component is missing, the buffer is not cleared, so the queued data
            // sets stay in the list.
            if (0 < this.views.Count)
            {
                Game2.IDialogueTriggers triggers = ((App.Actions.WidgetBase)this).View().FindComponent<Game2.IDialogueTriggers>(false) as Game2.IDialogueTriggers;

                if (triggers != null)
                {
                    foreach (Life.Unity.Model.ViewCustomDataSet data in this.views)
                    {
                        triggers.A(data);
                    }

                    this.views.Clear();
                }
            }

            // The button sprite changes only when all of these hold: sprite settings are present
            // and pass the Enumerables.B check, a UIButton exists under the window, and one of its
            // sprites has a name starting with the Messages2.aec text.
            if (this._properties.SpriteSettings != null && 0 < Algorithms.Enumerables.B<SpriteTarget>(this._properties.SpriteSettings))
            {
                UIButton button = Life.Unity.Utility.UnityComponentHelper.FindComponentRecursively<UIButton>(((App.Core.Table<App.Views.WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)((App.Actions.WidgetBase)this).View()).B(), true);

                if (null != button)
                {
                    SpriteTarget target = Algorithms.Enumerables.c<SpriteTarget>(this._properties.SpriteSettings);
                    UISprite[] sprites = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<UISprite>(button, true);
                    UISprite sprite = Algorithms.Enumerables.C<UISprite>(sprites, s => s.spriteName.StartsWith(Text2.Messages2.aec()));

                    if (null != sprite)
                    {
                        sprite.spriteName = target.SpriteName;
                        // MakePixelPerfect resizes the sprite to the replacement's native pixel
                        // size, which can differ from the old sprite's size.
                        sprite.MakePixelPerfect();
                    }
                }
            }

            if (this._properties.TargetParent != null)
            {
                ((App.Core.Table<App.Views.WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)((App.Actions.WidgetBase)this).View()).B().TargetParent = this._properties.TargetParent;
            }

            // The base class runs last, after every setting has been applied to the view.
            base.NotifyReady();
        }

        protected override void OnEvent(object sender, Game2.PayloadEventArgs e)
        {
            // The settings callback sees each event before the base class does.
            if (this._properties.OnEvent != null)
            {
                this._properties.OnEvent(sender, e);
            }

            base.OnEvent(sender, e);
        }

        protected override bool HandleBack()
        {
            // Back is reported to the callback as a ButtonAction.TV event with a null sender; the
            // base class still decides the return value.
            if (this._properties.OnEvent != null)
            {
                this._properties.OnEvent(null, new Game2.PayloadEventArgs(Game2.ButtonAction.TV));
            }

            return base.HandleBack();
        }
    };
};
