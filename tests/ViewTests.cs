using System.Collections.Generic;
using App.Actions;
using Game2;
using Life.Model;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The game's dialogues on NGUI objects as their prefabs carry them, each given its
    /// facade (ContactPresenter) the way the window that shows it does.</summary>
    public class ViewTests
    {
        private sealed class LanguageChoice : ApplicationViewMonoBehaviour.DialogueSettingCheckboxStringContainerBase { }

        private sealed class LanguageItem : ApplicationViewMonoBehaviour.DialogueSettingCheckboxItemBase { }

        private sealed class AmountRow : LifeViewMonoBehaviour.DialoguePromptAmountContainerBase { }

        private sealed class RowButton : LifeViewMonoBehaviour.ButtonCustomEventBase { }

        private static ContactPresenter Facade()
        {
            ContactPresenter facade = new ContactPresenter();
            facade.A(new Core.Localizer());
            facade.SetStore(new Configuration.SettingsManager(new Configuration.IStringMatcher[] { new PlayerPrefsStore() }));
            return facade;
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child.AddComponent<T>();
        }

        [Fact]
        public void PickingALanguageStoresItAndShowsItsRestartMessage()
        {
            ContactPresenter facade = Facade();
            facade.AppContext().SetValue(Setting.Locale, string.Empty);
            GameObject dialog = new GameObject("language");
            LanguageChoice choice = dialog.AddComponent<LanguageChoice>();
            choice.SettingItem = Setting.Locale;
            choice.LabelRestart = Child<UILabel>(dialog, "restart");
            UIToggle german = Child<UIToggle>(dialog, "de");
            LanguageItem item = german.gameObject.AddComponent<LanguageItem>();
            item.StringValue = "de_DE";
            item.RestartMessage = "restart to read German";
            item.Parent = choice;
            // The prefab wires each checkbox's toggle to the checkbox's OnTrigger.
            german.onChange.Add(new EventDelegate(item.OnTrigger));

            choice.AssignFacade(facade);
            Assert.False(german.value);

            german.value = true;

            Assert.Equal("de_DE", facade.AppContext().GetValue(Setting.Locale));
            Assert.Equal("restart to read German", choice.LabelRestart.text);
        }

        [Fact]
        public void AButtonClickReachesTheHandlerTheDialogRegistered()
        {
            GameObject dialog = new GameObject("row");
            AmountRow row = dialog.AddComponent<AmountRow>();
            UIButton click = Child<UIButton>(dialog, "button");
            RowButton button = click.gameObject.AddComponent<RowButton>();
            button.OnClickEvent = ButtonAction.TradeClick;
            button.StringParameter = "offer";
            List<PayloadEventArgs> raised = new List<PayloadEventArgs>();
            row.OnTriggerEvent += (sender, args) => raised.Add(args);

            // Before the dialogue has loaded, a click does nothing.
            click.gameObject.SendMessage("OnClick");
            Engine.RunFrame();
            Assert.Empty(raised);

            row.AssignFacade(Facade());
            click.gameObject.SendMessage("OnClick");
            Engine.RunFrame();

            PayloadEventArgs args = Assert.Single(raised);
            Assert.Equal(ButtonAction.TradeClick, args.GetSource());
            Assert.Equal("offer", args.GetLabel());
        }
    }
}
