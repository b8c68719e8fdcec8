/*
 * Tracks quest state changes for one quest category and drives a single HUD icon from them.
 * OnQuestStateChanged keeps stateByQuest, keyed by quest index, holding only quests whose kind is
 * iH or ii. It also refreshes pendingCount from the facade context on every call for that
 * category. The icon comes from the entry that Enumerables.d picks out of the sorted map, and
 * falls back to the pending asset while pendingCount is positive. GetPropertyBag drops all tracked
 * states, and ShowIcon is where sprites and the highlight tween are applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Life.Unity.Unity;
using Life.Unity.Utility;

public abstract partial class ApplicationViewMonoBehaviour : BaseMonoBehaviour
{
    public abstract class DialogueHudQuestBase : ApplicationViewMonoBehaviour.DialogueHudBase, App.Scenes.IEntryWriter
    {
        public GameObject IconContainer;
        
        public string StateUnacceptedAsset = string.Empty;
        
        public string StateUpdatedAsset = string.Empty;
        
        public string StateYieldAsset = string.Empty;

        public string StatePending = string.Empty;
        
        private readonly string idleState = string.Empty;
        /// <summary>
        /// SortedDictionary keeps quest indexes in ascending order, so the entry G and d select
        /// below sees them in that order.
        /// </summary>
        private readonly SortedDictionary<uint, Core.Quality> stateByQuest = new SortedDictionary<uint, Core.Quality>();
        private int pendingCount;
        
        public void OnQuestStateChanged(Nodes.TimedRecord item, Core.Quality old)
        {
            if (Core.ShortcutKey.JS == ((Core.ModelEntity)item.GetContainer()).Category)
            {
                var isAvailable = item.GetKind();
                // pendingCount is refreshed before the unchanged-state check, so it stays current
                // even when the icon is left as it is.
                pendingCount = Algorithms.Enumerables.B<Nodes.TimedRecord>(
                    (IEnumerable<Nodes.TimedRecord>)((Configuration.TrackerBase)GetFacade()).Context().Segments(),
                    qi => Core.ShortcutKey.JS == ((Core.ModelEntity)qi.GetContainer()).Category
                    && (qi.GetKind() == Core.Quality.iH || qi.GetKind() == Core.Quality.iI || qi.GetKind() == Core.Quality.ii));
                // An unchanged kind leaves stateByQuest and the icon untouched.
                if (old == isAvailable)
                {
                    return;
                }
                // The entry is removed first and re-added only for ii or iH, so a quest that moves
                // to any other kind drops out of the map.
                if(stateByQuest.ContainsKey(((Sessions.MessageBase)item).Index))
                {
                    stateByQuest.Remove(((Sessions.MessageBase)item).Index);
                }
                if(Core.Quality.ii == isAvailable
                    || Core.Quality.iH == isAvailable)
                {
                    stateByQuest.Add(((Sessions.MessageBase)item).Index, isAvailable);
                }

                string iconAsset = this.idleState;
                bool highlight = false;
                
                // A tracked quest wins over pending quests, and only this branch turns the
                // highlight tween on.
                if (0 < stateByQuest.Count)
                {
                    var quests = Algorithms.Enumerables.G<KeyValuePair<uint, Core.Quality>>(stateByQuest);
                    var latest = Algorithms.Enumerables.d<KeyValuePair<uint, Core.Quality>>(quests).Value;
                    switch (latest)
                    {
                        case Core.Quality.iH:
                            {
                                iconAsset = StateUnacceptedAsset;
                                break;
                            }
                        case Core.Quality.ii:
                            {
                                iconAsset = StateYieldAsset;
                                break;
                            }
                        default:
                            {
                                // Covers any kind other than iH and ii.
                                iconAsset = StateUpdatedAsset;
                                break;
                            }
                    }
                    highlight = true;
                }
                else if(0 < pendingCount)
                {
                    iconAsset = this.StatePending;
                }
                else
                {
                    iconAsset = this.idleState;
                }
                ShowIcon(iconAsset, highlight);
            }
        }

        /// <summary>
        /// Declared with new, so it hides the base member and runs only when called through this
        /// type; pending quests keep the unhighlighted pending icon.
        /// </summary>
        public new void GetPropertyBag()
        {
            stateByQuest.Clear();
            ShowIcon(0 < pendingCount ? StatePending : string.Empty, false);
        }
        
        private void ShowIcon(string iconAsset, bool highlight)
        {
            // A null or empty asset name hides the sprite objects and, through active, keeps the
            // tween off.
            var active = !string.IsNullOrEmpty(iconAsset);
            IconContainer.Call<LifeViewMonoBehaviour.WidgetSpriteBase>(spriteBase =>
                {
                    spriteBase.gameObject.SetActive(active);
                    if(active) spriteBase.SetSprites(new string[] { iconAsset });
                }
            , true);
            IconContainer.Call<UITweener>(uiTweener =>
                {
                    // The tween is disabled and reset before being re-enabled, so it restarts from
                    // its beginning on each call.
                    uiTweener.enabled = false;
                    uiTweener.ResetToBeginning();
                    uiTweener.enabled = highlight && active;
                }
            , true);
        }
    }
}
