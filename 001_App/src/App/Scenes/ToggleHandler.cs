/*
 * Connects a playfield controller to the message context. The playfield is built by the injected
 * factory in GetSettings, so HandleMessage and the dispatch methods rely on GetSettings having run
 * first. The two scene-state markers switch the playfield on or off, and they set a locked control
 * and three hint layers to the opposite state. The route and reference messages set or clear the
 * playfield selection. The internal methods dispatch messages that carry the playfield root as
 * owner or unit.
 */
using System;
using App.Views;
using App.Threading;
using App.Actions;
using Game2;
using Archive;
using Sessions;
using TutorialSteps;
using Logging;
using Views;
using Nodes;
using Text2;

namespace App.Scenes
{
  /// <summary>
  /// Связывает игровое поле с остальной игрой.
  /// </summary>
  public sealed class ToggleHandler : ViewMediator<ToggleHandler>
  {
    #region Поля экземпляра

    /// <summary>
    /// Фабрика игрового поля.
    /// </summary>
    private readonly Func<ToggleHandler, PlayfieldController> playfieldFactory;

    /// <summary>
    /// Управляемое игровое поле.
    /// </summary>
    private PlayfieldController playfield;
    #endregion


    public ToggleHandler(Func<ToggleHandler, PlayfieldController> o)
    {
      playfieldFactory = o;
    }

    #region Наследуемые методы

    /// <summary>
    /// Подписывается на сообщения, которые обрабатывает объект.
    /// </summary>
    public override void Activate()
    {
      ((Context<ToggleHandler>) this).GetContext().Attach(this, new String[] {
        EventKey<SceneStateMarkerB>.Name, EventKey<SceneStateMarkerA>.Name,
        EventKey<UnitRouteHolder>.Name, EventKey<UnitRefHolder>.Name });
    }

    public override void HandleMessage(IMessage o)
    {
      if (((IMessage) o).GetKey() == EventKey<SceneStateMarkerB>.Name)
      {
        // Acts only when View() returns false, so a repeated marker changes nothing.
        if (false == playfield.View())
        {
        playfield.SetActive2(true);

        // The locked control is disabled and the hints hidden while the playfield is active; the
        // other marker branch restores both.
        base.GetName().Catalog().FindWidget(Messages2.LockedControlKey()).SetEnabled(false);

        base.GetName().Cache().SetLayer(Messages2.FirstHintKey(), false);
        base.GetName().Cache().SetLayer(Messages2.SecondHintKey(), false);

        base.GetName().Cache().SetLayer(Messages2.ThirdHintKey(), false);
        }
      }
      else if (((IMessage) o).GetKey() == EventKey<SceneStateMarkerA>.Name)
      {
        // Mirror of the branch above: runs only when View() returns true.
        if (playfield.View())
        {
        playfield.SetActive2(false);

        base.GetName().Catalog().FindWidget(Messages2.LockedControlKey()).SetEnabled(true);

        base.GetName().Cache().SetLayer(Messages2.FirstHintKey(), true);
        base.GetName().Cache().SetLayer(Messages2.SecondHintKey(), true);

        base.GetName().Cache().SetLayer(Messages2.ThirdHintKey(), true);
        }
      }
      else if (((IMessage) o).GetKey() == EventKey<UnitRouteHolder>.Name)
      {
        UnitRouteHolder p = (o as UnitRouteHolder);
        // Selects the given unit along with its route points.
        playfield.SelectItem(p.unit, p.routePoints);
      }
      else if (((IMessage) o).GetKey() == EventKey<UnitRefHolder>.Name)
      {
        // Passing null for both clears the current selection.
        playfield.SelectItem(null, null);
      }
    }

    public override void GetSettings()
    {
      // The factory receives this mediator; the playfield field stays null until this call.
      playfield = playfieldFactory(this);
    }

    /// <summary>
    /// Empty: no subscriptions are removed and the playfield is not released.
    /// </summary>
    public override void GetContext()
    {
      
    }
    #endregion


    #region Вызываемые обработчики

    /// <summary>
    /// The grid column goes into amount, the layer into maxAmount and p into kind; the source is
    /// the root of the resolved TrackedItems.
    /// </summary>
    internal void SendProgress(GridCoord o, Byte p)
    {
      ((Dispatcher) ((Context<ToggleHandler>) this).GetContext()).Dispatch(new OwnerDisplayHolder()
      {
        owner = playfield.Root(),
        displayInfo = new ActionEvent()
        {
          source = ((Context<ToggleHandler>) this).GetSettings().Resolve<TrackedItems>().Root(),
          amount = o.Column, kind = p, maxAmount = o.Layer
        }
      });
    }

    /// <summary>
    /// Differs from the next method only in the Primary button part.
    /// </summary>
    internal void GetTransform()
    {
      ((Dispatcher) ((Context<ToggleHandler>) this).GetContext()).Dispatch(new UnitPartHolder() { unit = playfield.Root(), part = ButtonAction.Primary });
    }

    internal void GetName()
    {
      ((Dispatcher) ((Context<ToggleHandler>) this).GetContext()).Dispatch(new UnitPartHolder() { unit = playfield.Root(), part = ButtonAction.Secondary });
    }

    /// <summary>
    /// Sends a StopEvent with the playfield root as owner.
    /// </summary>
    internal void GetTag()
    {
      ((Dispatcher) ((Context<ToggleHandler>) this).GetContext()).Dispatch(new OwnerDisplayHolder() { owner = playfield.Root(), displayInfo = new StopEvent() });
    }
    #endregion
  }
}
