using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Core;
using App.Scenery;
using App.Views;
using Common2;
using Core;
using Game2;
using Handlers;
using Logging;
using Nodes;
using Text2;

namespace App.Scenes
{
    /// <summary>
    /// Base of all tutorial steps. Activate shows a step's hints and highlights and Deactivate
    /// removes them. The casts of Context below assume the manager also derives from
    /// Context&lt;TutorialManager&gt; and ViewMediator&lt;TutorialManager&gt;; if it doesn't, they
    /// throw InvalidCastException.
    /// </summary>
    internal abstract class TutorialStep
    {
        protected readonly TutorialManager Context;

        internal TutorialStep(TutorialManager context)
        {
            Context = context;
        }

        /// <summary>
        /// Looked up again on every access rather than cached.
        /// </summary>
        protected internal ObjectContext PrimaryDataService
        {
            get { return ((Context<TutorialManager>)Context).GetSettings().Get<ItemTracker>().GetClip(); }
        }

        internal abstract void Activate();

        internal abstract void Deactivate();

        /// <summary>
        /// Does nothing by default; only steps that react to state changes override it.
        /// </summary>
        internal virtual void HandleStateChanged(uint stateId)
        {
        }

        //
        // Shows or hides the hints on the given items. When showing and none of them is on screen,
        // the camera is moved towards the first one.
        //
        protected void SetItemsHighlight(bool show, params MapItem[] rootItems)
        {
            if (rootItems == null)
            {
                return;
            }

            var hintOffset = new ClientConfig(0f, -2f, 0f);
            // The shape filter applies only when showing, so hiding reaches every given item. The
            // query is lazy and runs again in the loop and in each check below.
            IEnumerable<MapItem> items = Enumerables.Where(rootItems, candidate => !show || candidate.CanFitShape(Context.GetTag()));

            foreach (MapItem item in items)
            {
                ShowHint(show, item, Messages2.HintName(), hintOffset);
            }

            // The camera moves only when none of the shown items lies in the central area. An
            // empty filtered set never moves it.
            if (show && !Enumerables.Any(items, candidate => IsOnScreen(candidate)))
            {
                MapItem target = Enumerables.FirstOrDefault(items, candidate => !IsOnScreen(candidate));

                if (target != null)
                {
                    FocusCamera(target);
                }
            }
        }

        /// <summary>
        /// Hiding identifies the hint by target and hint name only, so it must get the same name
        /// that was used to show it.
        /// </summary>
        protected void ShowHint(bool show, QuantifiedNode target, string hint, ClientConfig offset)
        {
            var dispatcher = (Dispatcher)((Context<TutorialManager>)Context).GetContext();

            if (show)
            {
                dispatcher.Dispatch(new PlaceDataMessage { Location = target, Title = Messages2.HintTitle(), Caption = hint, Offset = offset });

                return;
            }

            dispatcher.Dispatch(new PageRequestMessage { Location = target, Label = hint });
        }

        protected void SetSectionHighlight(bool show, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section)
        {
            WidgetManager widgetManager = ((Context<TutorialManager>)Context).GetSettings().Get<ContactPresenter>().Catalog;
            var rootWidget = (Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)widgetManager.RootWidget;

            // Toggles every condition component under the root widget's game object whose section
            // matches, not just the first one found.
            Life.Unity.Utility.UnityGameObjectHelper.Call<ApplicationViewMonoBehaviour.TutorialConditionBase>(
                ((UnityEngine.Component)rootWidget.GetView()).gameObject,
                condition =>
                {
                    if (condition.Section == section)
                    {
                        condition.SetVisible(show);
                    }
                },
                true);
        }

        protected void FocusCamera(QuantifiedNode target)
        {
            var mediator = (ViewMediator<TutorialManager>)Context;

            // Targets without a registered body return without moving the camera.
            if (!mediator.GetName().GetBodyRegistry().Contains(target))
            {
                return;
            }

            ButterflyBody body = mediator.GetName().GetBodyRegistry().Get(target);
            CameraWrapper camera = mediator.GetName().GetCameraRig().GetCamera();
            UnityEngine.Vector3 cameraPosition = camera.GetPosition();

            // The aim point is 85% of the body's height above its position: a body 4 high gives an
            // offset of 3.4.
            var heightOffset = new ClientConfig(0f, body.GetBounds().Y * 0.85f, 0f);
            UnityEngine.Vector3 targetPosition = Life.Unity.Utility.UnityConversionHelper.CommonToUnity(
                Life.Unity.Application.UnityConfig.IsometricTransform.Apply(body.GetPosition() + heightOffset));
            // Uses the camera's depth so only the position across the screen matters.
            targetPosition.z = cameraPosition.z;

            UnityEngine.Vector3 viewportPosition = camera.WorldToViewport(targetPosition);

            if (viewportPosition.magnitude < 1e-05f)
            {
                return;
            }

            var viewportCenter = new UnityEngine.Vector3(0.5f, 0.5f, 0f);
            // The focus point is 0.225 viewport units from the centre, on the side away from the
            // target. A target at (1.5, 0.5) gives (0.275, 0.5).
            UnityEngine.Vector3 focusViewportPosition = viewportCenter + (viewportCenter - viewportPosition).normalized * 0.225f;
            UnityEngine.Vector3 focusPosition = camera.ViewportToWorld(focusViewportPosition);
            focusPosition.z = cameraPosition.z;

            ClientConfig isoHeightOffset = Life.Unity.Application.UnityConfig.IsometricTransform.Apply(heightOffset);

            ((Dispatcher)((Context<TutorialManager>)Context).GetContext()).Dispatch(new MoveTweenData
            {
                Target = target as MapItem,
                Offset = Life.Unity.Utility.UnityConversionHelper.UnityToCommon(focusPosition - cameraPosition) + isoHeightOffset,
                Duration = 0.75f
            });
        }

        /// <summary>
        /// Uses the same 85% height aim point as FocusCamera. On screen means inside the central
        /// 60% of the viewport, 0.2 to 0.8 inclusive on both axes.
        /// </summary>
        protected bool IsOnScreen(QuantifiedNode target)
        {
            var mediator = (ViewMediator<TutorialManager>)Context;

            if (mediator.GetName().GetBodyRegistry().Contains(target))
            {
                ButterflyBody body = mediator.GetName().GetBodyRegistry().Get(target);
                UnityEngine.Vector3 targetPosition = Life.Unity.Utility.UnityConversionHelper.CommonToUnity(
                    Life.Unity.Application.UnityConfig.IsometricTransform.Apply(body.GetPosition() + new ClientConfig(0f, body.GetBounds().Y * 0.85f, 0f)));
                UnityEngine.Vector3 viewportPosition = mediator.GetName().GetCameraRig().GetCamera().WorldToViewport(targetPosition);

                return !(viewportPosition.x < 0.2f) && !(viewportPosition.x > 0.8f) &&
                       !(viewportPosition.y < 0.2f) && !(viewportPosition.y > 0.8f);
            }

            // Items without a body count as on screen, so they never trigger a camera move.
            return true;
        }

        internal enum StatusCode : uint
        {
            None = 0u,
            Code6653 = 6653u,
        }

        internal enum CategoryId : uint
        {
            Category7261 = 7261u,
            Category109 = 109u,
            Category7260 = 7260u,
            Category103 = 103u,
            Category105 = 105u,
            Category5505 = 5505u,
        }

        internal enum DefinitionId : long
        {
            /// <summary>
            /// ShopHighlightStep treats this as a first definition meaning no explicit offers. Cast
            /// to uint it becomes 4294967295.
            /// </summary>
            Unset = -1L,
            Definition0 = 0L,
            Definition178 = 178L,
            Definition1609 = 1609L,
            Definition1569 = 1569L,
            Definition5185 = 5185L,
            Definition3444 = 3444L,
            Definition4473 = 4473L,
            Definition1575 = 1575L,
            Definition26 = 26L,
            Definition3735 = 3735L,
            Definition21 = 21L,
            Definition118 = 118L,
            Definition114 = 114L,
            Definition5296 = 5296L,
            Definition4121 = 4121L,
            Definition3840 = 3840L,
            Definition5349 = 5349L,
            Definition3845 = 3845L,
            Definition5314 = 5314L,
            Definition195 = 195L,
            Definition5513 = 5513L,
            Definition5425 = 5425L,
            Definition5767 = 5767L,
            Definition5768 = 5768L,
            /// <summary>
            /// Shares the value 5185 with Definition5185, so both names convert to the same number.
            /// </summary>
            Definition5185Alias = 5185L,
            Definition4769 = 4769L,
            Definition4771 = 4771L,
            Definition4773 = 4773L,
            Definition4774 = 4774L,
            Definition4775 = 4775L,
            Definition4776 = 4776L,
            Definition4781 = 4781L,
            Definition4796 = 4796L,
            Definition4797 = 4797L,
            Definition4799 = 4799L,
            Definition4803 = 4803L,
            Definition5832 = 5832L,
            Definition5814 = 5814L,
            Definition4434 = 4434L,
            Definition5506 = 5506L,
        }
    }
}
