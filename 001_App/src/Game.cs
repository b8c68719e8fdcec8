using System;
using System.Reflection;
using Core;
using Messages;
using Archive;
using Life;
using Life.Unity;
using Life.Unity.Application;
using Hud;
using App.Threading;
using Sessions;
using App.Actions;

///<summary>
///Represents the entry point into the hosting Unity application.
///</summary>
[Obfuscation(ApplyToMembers = false, Exclude = true)]
public sealed class Game : UnityLoader
{
    #region Constants

    private const int Reward = 48;

    #endregion

    public Game(Life.Model.IApplicationContext applicationContext, UnityEngine.MonoBehaviour monoBehaviourAdapter, int targetFrameRate, string[] packagePathCollection, params UnityLoaderBrickBase[] bricksBase)
        : base(applicationContext, monoBehaviourAdapter, targetFrameRate, packagePathCollection, bricksBase)
    {
    }

	#region Methods

	protected override void Configure()
	{
    }

    protected override void HandleError(ErrorSource Source, Exception Exception)
    {
        this.HandleLoadError(Source, Exception);
    }
	/// <summary>
	/// Only the first error is handled. The state becomes Suspended before anything else, so errors
	/// raised while the dialog is shown are ignored.
	/// </summary>
	internal void HandleLoadError(ErrorSource Source, Exception Exception)
	{
		if (State.Suspended != base.GetState())
		{
			this.SetState(State.Suspended);
			Hub.A().A((IRequest)new ToggleRequest());
			// Errors during Awake are only logged to the Unity console before shutdown, and no
			// dialog is shown.
			if (Source == ErrorSource.Awake)
			{
				UnityEngine.Debug.LogError((object)Exception);
				ShutDown();
				return;
			}
            // A store error caused by SyncLimitException gets an alert whose button opens the
            // market and then shuts down.
            if ((Exception is StoreException && Exception.InnerException is SyncLimitException))
            {
				string title = Settings.Localize(Text2.Messages2.to());
				string bohemianrhapsody = Settings.Localize(Text2.Messages2.tP());
				string controlaltdelete = Settings.Localize(Text2.Messages2.fm());

                global::System.Action p = new global::System.Action(this.OpenMarketAndShutDown);
                new EtceteraAlert(title, bohemianrhapsody, controlaltdelete, p).Show();
            }
            else
			{
				if (Source != ErrorSource.ViewLoaded)
				{
					Log.Error(Text2.Messages2.tp() + Source + Text2.Messages2.Cz(), Exception.ToString());
				}
				else
				{
					Log.Severe(Text2.Messages2.tp() + Source + Text2.Messages2.Cz(), Exception.ToString());
				}
				string title2 = Settings.Localize(Text2.Messages2.tQ());
				string mention = Settings.Localize(Text2.Messages2.tq());
				string text;
				// Every other error shows an alert whose button shuts down. StoreException only
				// changes the message text.
				if (Exception is StoreException)
				{
					text = Settings.Localize(Text2.Messages2.tR());
				}
				else
				{
					text = Settings.Localize(Text2.Messages2.tr());
				}
				string text2 = text;
				new EtceteraAlert(title2, text2, mention, new Action(ShutDown)).Show();
			}
		}
	}
    private void OpenMarketAndShutDown()
	{
		AppContext.OpenMarket(string.Empty);
		ShutDown();
	}

    #endregion
}
