/*
 * Hides five IEntity members with new ones of other return types; a call through an IEntity
 * reference still reaches the inherited members, so an implementer supplies both.
 */
using System;
namespace Views
{
    public interface ISession : App.Threading.IEntity, Logging.INotificationRouter
    {
        new long Activate();
        void SetId(long id);
        new void GetSettings();
        new void GetContext();
        event Action<ISession> Ended;
        new App.Actions.ContactPresenter GetName();
        void Attach(App.Scenes.IPlayfieldListener listener);
        new void GetTransform();
    }
}
