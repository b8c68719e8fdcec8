/*
 * Fills a scrolling list with one friend card per distinct network id, cloning a hidden template
 * and handing each card its friend and the list's command. AssignFacade must run first, since it
 * finds the list root and the scroll view from the template's parents. ShowFriends then rebuilds
 * the cards, and ReleaseChildren or the next ShowFriends destroys them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class DialogueFriendsListBase : LifeViewMonoBehaviour.DialogueBase
  {
    /// <summary>
    /// Maps each shown friend to its card; ClearFriendCards releases and destroys every card in it.
    /// </summary>
    readonly Dictionary<Configuration.NetworkInfo, DialogueSocialUserBase> cardsByFriend = new Dictionary<Configuration.NetworkInfo, DialogueSocialUserBase>();
    UnityUIHelper.ResetScrollViewHelper scrollReset;
    public GameObject LoadingIndicator;
    public GameObject PrefabFriend;
    GameObject listRoot;

    void ClearFriendCards()
    {
      foreach (KeyValuePair<Configuration.NetworkInfo, DialogueSocialUserBase> card in cardsByFriend)
      {
        card.Value.ReleaseChildren();
        Destroy(card.Value.gameObject);
      }
      cardsByFriend.Clear();
    }

    public override void AssignFacade(App.Actions.ContactPresenter a_Facade)
    {
      base.AssignFacade(a_Facade);
      if (null == listRoot)
      {
        // Cards are created under the template's parent, so they sit beside it in the same grid.
        listRoot = PrefabFriend.transform.parent.gameObject;
      }
      if (scrollReset == null)
      {
        scrollReset = new UnityUIHelper.ResetScrollViewHelper(NGUITools.FindInParents<UIScrollView>(PrefabFriend));
      }
      UnityUIHelper.HidePrefabs(PrefabFriend);
      ProcessChildren();
    }

    public override void ReleaseChildren()
    {
      ClearFriendCards();
      base.ReleaseChildren();
    }

    public void ShowFriends(App.Actions.LoginResult a_Login, IEnumerable<Configuration.NetworkInfo> a_Friends, Logging.Command a_State)
    {
      ClearFriendCards();
      if (null != scrollReset)
      {
        scrollReset.Reset();
      }
      // A null sequence leaves the list empty after the reset above.
      if (null == a_Friends)
      {
        return;
      }
      HashSet<string> shownIds = new HashSet<string>();
      // Ordering by Level, highest first, before the id check means that of two entries with the
      // same NetworkId at levels 5 and 9, the level 9 entry is shown and the other is skipped.
      IEnumerable<Configuration.NetworkInfo> orderedFriends = a_Friends.OrderByDescending(GetFriendId);
      foreach (Configuration.NetworkInfo friend in orderedFriends.Distinct())
      {
        if (!shownIds.Contains(friend.NetworkId))
        {
          GameObject card = UnityUIHelper.CreateChild(listRoot, PrefabFriend, false);
          card.name = string.Format(Text2.Messages2.Gz(), friend.Level);
          DialogueSocialUserBase user = UnityGameObjectHelper.FindComponentRecursively<DialogueSocialUserBase>(card, true);
          if (null != user)
          {
            user.Bind(friend, a_State);
            user.AssignFacade(GetFacade());
            shownIds.Add(friend.NetworkId);
            cardsByFriend.Add(friend, user);
          }
          else
          {
            // A template without a DialogueSocialUserBase yields no card and is not tracked.
            Destroy(card);
          }
          card.SetActive(true);
        }
      }
    }

    protected override void NotifyFinished()
    {
      base.NotifyFinished();
      // Loading is reported started and completed at once, since the list waits on nothing.
      RaiseLoadStarted();
      RaiseLoadCompleted();
    }

    public void GetRequiredComponent(bool a_State)
    {
      LoadingIndicator.SetActive(a_State);
    }

    static long GetFriendId(Configuration.NetworkInfo a_Friend)
    {
      return a_Friend.Level;
    }
  }
}
