/*
 * Shows one friend card: Bind puts placeholder values in its labels, and NotifyFinished asks the
 * list's command for the friend's profile, sized to the profile texture. OnPhotoLoaded then sets
 * the picture and the real name, caption and level. After ReleaseChildren, Bind and both later
 * steps do nothing, so a late reply leaves the card untouched.
 */
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class DialogueSocialUserBase : LifeViewMonoBehaviour.DialogueBase
  {
    Configuration.NetworkInfo friend;
    Logging.Command listContext;
    public UITexture ProfileTexture;

    public override void AssignFacade(App.Actions.ContactPresenter a_Facade)
    {
      base.AssignFacade(a_Facade);
      ProcessChildren();
    }

    public override void ReleaseChildren()
    {
      base.ReleaseChildren();
      isActive = false;
    }

    public void Bind(Configuration.NetworkInfo a_Friend, Logging.Command a_ListContext)
    {
      if (isActive)
      {
        listContext = a_ListContext;
        friend = a_Friend;
        Core.PropertyBag values = new Core.PropertyBag(3);
        // All three keys get the same placeholder until the profile reply replaces them.
        values.Put(Text2.Messages2.acK(), Text2.Messages2.Di());
        values.Put(Text2.Messages2.ack(), Text2.Messages2.Di());
        values.Put(Text2.Messages2.fI(), Text2.Messages2.Di());
        AddCustomData(values);
      }
    }

    protected override void NotifyFinished()
    {
      base.NotifyFinished();
      RaiseLoadStarted();
      if (isActive)
      {
        UIScrollView[] scrollViews = UnityComponentHelper.FindComponentsRecursively<UIScrollView>(this, true);
        foreach (UIScrollView scrollView in scrollViews)
        {
          scrollView.ResetPosition();
        }
        // The request is keyed by the friend's network name and id and asks for an image the size
        // of ProfileTexture.
        listContext.Send((App.Threading.IRequest)new Core.ConnectMessage
        {
          connectKey = friend.NetworkName,
          token = friend.NetworkId,
          request = new Common2.CallbackContext(ProfileTexture.width, ProfileTexture.height),
          onComplete = OnPhotoLoaded
        });
      }
    }

    void OnPhotoLoaded(Configuration.Severity a_Data, Configuration.IPlayerInfo a_OnlineUser)
    {
      if (isActive)
      {
        // A payload that is not a Texture2D leaves the texture null.
        ProfileTexture.mainTexture = a_OnlineUser.GetPayload() as Texture2D;
        Core.PropertyBag values = new Core.PropertyBag(3);
        values.Put(Text2.Messages2.acK(), a_OnlineUser.GetTitle());
        values.Put(Text2.Messages2.ack(), a_OnlineUser.GetCaption());
        values.Put(Text2.Messages2.fI(), friend.Level.ToString());
        AddCustomData(values);
        foreach (LifeViewMonoBehaviour.WidgetLabelBase label in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true))
        {
          label.GetPreloader();
        }
        // Loading completes only here, so a card released before the reply never reports
        // completion.
        RaiseLoadCompleted();
      }
    }

    /// <summary>
    /// Starts true; ReleaseChildren sets it false and nothing here sets it back.
    /// </summary>
    bool isActive = true;
  }
}
