using System;
using System.Collections.Generic;

using AnimationData;
using App.Actions;
using App.Threading;
using Configuration;
using Core;
using Game2;
using Hud;
using Logging;
using Messages;
using Nodes;
using Text2;

namespace App.Views
{
  /// <summary>
  /// Handles the server responses for a set of networks.
  /// </summary>
  public sealed class NetworkResponseHandler : ViewMediator<NetworkResponseHandler>
  {
    /// <summary>
    /// Collection of the handled network names.
    /// </summary>
    private readonly IList<String> fRequests;

    /// <summary>
    /// The current state.
    /// </summary>
    private RequestState fState;

    /// <summary>
    /// Init a new instance of the response handler.
    /// </summary>
    /// <param name="networks">Collection of the network names.</param>
    public NetworkResponseHandler(params String[] networks)
    {
      // The params array is stored as the list. Network names must match exactly for Contains.
      fRequests = networks;
    }

    /// <summary>
    /// Register the handler for descriptor messages.
    /// </summary>
    public override void Activate()
    {
      ((Context<NetworkResponseHandler>)this).GetContext().Attach(this, new string[] { EventKey<DescriptorMessage>.Id });
    }

    /// <summary>
    /// Handle the incoming network message.
    /// </summary>
    /// <param name="pMsg">Network message object.</param>
    public override void HandleMessage(IMessage pMsg)
    {
      if (((IMessage)pMsg).GetKey() == EventKey<DescriptorMessage>.Id)
      {
        var descriptorMessage = pMsg as DescriptorMessage;

        // Handle responses only for requested networks.
        if (descriptorMessage.Descriptor == null || !fRequests.Contains(descriptorMessage.Descriptor.Network))
          return;

        // Only responses for listed networks with a descriptor get this far.
        switch (descriptorMessage.Status)
        {
          case EventKind.Success: {
            HandleSuccess(descriptorMessage.Descriptor);
            break;
          }
          case EventKind.Unauthorized: {
            HandleUnauthorized(descriptorMessage.Descriptor);
            break;
          }
          case EventKind.Conflict: {
            HandleConflict(descriptorMessage.Descriptor);
            break;
          }
          default: {
            // Any other status counts as a server error only when its numeric value is 406 or
            // more. Lower values are ignored.
            if ((int)descriptorMessage.Status >= 406)
              HandleServerError(descriptorMessage.Descriptor);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Handle the success event.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void HandleSuccess(ResponseInfo pInfo)
    {
      // A success reconnects only while no dialog flow is in progress.
      if (RequestState.Idle == fState)
        Connect(pInfo);
    }

    /// <summary>
    /// Handle a response that requires an authentication.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void HandleUnauthorized(ResponseInfo pInfo)
    {
      // On the channel network an unauthorized response reconnects directly, without a dialog.
      if (ConfigKeys.channelKey.Equals(pInfo.Network))
      {
        if (RequestState.Idle == fState)
          Connect(pInfo);
        return;
      }

      // Only one dialog flow runs at a time. Responses that arrive while the state is not Idle are
      // dropped.
      if (RequestState.Idle != fState)
        return;

      // The state is set before the dialog is shown, so responses that arrive while it is open are
      // ignored.
      fState = RequestState.Authenticating;

      var parameters = new PropertyBag();
      parameters.Put(Messages2.ht(), ((TrackerBase)GetName()).Cache().Localize(Messages2.JZ()));
      parameters.Put(Messages2.hu(), ((TrackerBase)GetName()).Cache().Localize(Messages2.Jz()));
      parameters.Put(Messages2.Ic(), ((TrackerBase)GetName()).Cache().Localize(Messages2.fm()));
      parameters.Put(Messages2.hv(), ((TrackerBase)GetName()).Cache().Localize(Messages2.fL()));

      ShowDialog(parameters, (pSender, pArgs) =>
      {
        // TradeClick leads on to the retry dialog. Any other button sends a conflict message for
        // the network.
        if (ButtonAction.TradeClick == pArgs.GetSource())
        {
          ShowRetryDialog(pInfo);
          return;
        }

        fState = RequestState.Idle;
        SendConflict(pInfo);
      });
    }

    /// <summary>
    /// Show the dialog that lets the user retry the connection.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void ShowRetryDialog(ResponseInfo pInfo)
    {
      var parameters = new PropertyBag();
      parameters.Put(Messages2.ht(), ((TrackerBase)GetName()).Cache().Localize(Messages2.jA()));
      parameters.Put(Messages2.hu(), ((TrackerBase)GetName()).Cache().Localize(Messages2.ja()));
      parameters.Put(Messages2.Ic(), ((TrackerBase)GetName()).Cache().Localize(Messages2.fj()));
      parameters.Put(Messages2.hv(), ((TrackerBase)GetName()).Cache().Localize(Messages2.fK()));

      ShowDialog(parameters, (pSender, pArgs) =>
      {
        // TradeClick reconnects. Any other button sends a conflict message.
        fState = RequestState.Idle;
        if (ButtonAction.TradeClick == pArgs.GetSource())
        {
          Connect(pInfo);
          return;
        }

        SendConflict(pInfo);
      });
    }

    /// <summary>
    /// Handle the server side error.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void HandleServerError(ResponseInfo pInfo)
    {
      if (RequestState.Idle != fState)
        return;

      // Stays Retrying until the error window reports an event through OnDialogClosed.
      fState = RequestState.Retrying;

      var settings = new WidgetWindowHost.WidgetSettings();
      settings.OnEvent = OnDialogClosed;
      settings.SpriteSettings = new[] { new WidgetWindowHost.SpriteTarget { SpriteName = Messages2.jB() } };

      var parameters = new PropertyBag();
      parameters.Put(Messages2.ht(), ((TrackerBase)GetName()).Cache().Localize(Messages2.jb()));
      parameters.Put(Messages2.hu(), ((TrackerBase)GetName()).Cache().Localize(Messages2.jC()));
      parameters.Put(Messages2.hv(), ((TrackerBase)GetName()).Cache().Localize(Messages2.gz()));
      settings.InitialData = parameters;

      ((Dispatcher)((Context<NetworkResponseHandler>)this).GetContext()).Dispatch(
        new SceneRequest(new WidgetWindowHost(GetName(), Messages2.hw(), settings), null, null));
    }

    /// <summary>
    /// Handle the conflict event.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void HandleConflict(ResponseInfo pInfo)
    {
      // The conflict message is sent for every conflict response, even while another flow is
      // active. Only the dialog depends on the state.
      SendConflict(pInfo);

      if (RequestState.Idle != fState)
        return;

      fState = RequestState.Syncing;

      var parameters = new PropertyBag();
      parameters.Put(Messages2.ht(), ((TrackerBase)GetName()).Cache().Localize(Messages2.jc()));
      parameters.Put(Messages2.hu(), ((TrackerBase)GetName()).Cache().Localize(Messages2.jD()));
      parameters.Put(Messages2.Ic(), ((TrackerBase)GetName()).Cache().Localize(Messages2.fm()));
      parameters.Put(Messages2.hv(), ((TrackerBase)GetName()).Cache().Localize(Messages2.fL()));

      ShowDialog(parameters, (pSender, pArgs) =>
      {
        // Any dialog event returns the state to Idle, before it checks whether a mode change is
        // requested.
        fState = RequestState.Idle;

        if (ButtonAction.TradeClick == pArgs.GetSource())
          SetMode(pInfo);
      });
    }

    /// <summary>
    /// Show a dialog with the given texts.
    /// </summary>
    /// <param name="pParameters">Texts of the dialog.</param>
    /// <param name="pCallback">Called when the dialog sends an event.</param>
    private void ShowDialog(PropertyBag pParameters, Action<object, PayloadEventArgs> pCallback)
    {
      ((Dispatcher)((Context<NetworkResponseHandler>)this).GetContext()).Dispatch(
        new SceneRequest(new ActionWidget(this, GetName(), Messages2.IB(), null, pParameters, pCallback), null, null));
    }

    /// <summary>
    /// Send the conflict message for the network.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void SendConflict(ResponseInfo pInfo)
    {
      ((Context<NetworkResponseHandler>)this).GetTransform().Send(new ConflictMessage { conflictKey = pInfo.Network });
    }

    /// <summary>
    /// Connect to the network and reset the state.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void Connect(ResponseInfo pInfo)
    {
      ((Context<NetworkResponseHandler>)this).GetTransform().Send(new Messages.ConnectMessage { Source = pInfo.AppId, Destination = pInfo.ClientId });
      ((Context<NetworkResponseHandler>)this).GetTransform().Send(new ResetStateRequest());
    }

    /// <summary>
    /// Request a mode change.
    /// </summary>
    /// <param name="pInfo">Response data.</param>
    private void SetMode(ResponseInfo pInfo)
    {
      ((Context<NetworkResponseHandler>)this).GetTransform().Send(new SetModeRequest());
    }

    /// <summary>
    /// Called when the error dialog sends an event.
    /// </summary>
    private void OnDialogClosed(object pSender, PayloadEventArgs pArgs)
    {
      // Any event from the error window returns the state to Idle, so the next server error can
      // open a window again.
      fState = RequestState.Idle;
    }

    /// <summary>
    /// Internal state enum.
    /// </summary>
    private enum RequestState
    {
      /// <summary>
      /// Idle is the only state in which a new dialog flow can start.
      /// </summary>
      Idle,
      Retrying,
      Syncing,
      Authenticating
    };
  }
}
