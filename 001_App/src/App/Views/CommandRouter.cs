/*
 * Captures a volume from the item tracker when activated, then listens for archive status changes.
 * When a change has status lK and an enabled cause, it sends a StatusMessage carrying that cause
 * and a timestamp stored from the captured volume.
 */
namespace App.Views
{
    public sealed class CommandRouter : Nodes.ViewMediator<CommandRouter>
    {
        public override void Activate()
        {
            uint volume = ((App.Actions.Context<CommandRouter>)this).a().A<App.Scenery.ItemTracker>().GetVolume();
            // Read once here and reused by every later message, so HandleMessage never sees later
            // volume changes.
            this.trackerVolume = volume;
            ((App.Actions.Context<CommandRouter>)this).B().Attach(this, new string[] { App.Actions.EventKey<Archive.StatusChanged>.BCc });
        }

        public override void HandleMessage(App.Threading.IMessage message)
        {
            if (((App.Threading.IMessage)message).GetKey() == App.Actions.EventKey<Archive.StatusChanged>.BCc)
            {
                Archive.StatusChanged change = message as Archive.StatusChanged;
                if (change.Status == Archive.PurchaseStatus.lK && change.Cause.IsEnabled)
                {
                    ((App.Actions.Context<CommandRouter>)this).b().A(new global::Core.StatusMessage
                    {
                        timestamp = ((Configuration.TrackerBase)this.GetName()).Context().Pages().Store(this.trackerVolume),
                        status = change.Cause
                    });
                }
            }
        }

        private uint trackerVolume;
    }
}
