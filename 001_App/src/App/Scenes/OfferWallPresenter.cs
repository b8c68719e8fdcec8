using System;
using UnityEngine;
using Hud;
using Sessions;
using AnimationData;
using App.Threading;
using App.Actions;
using Core;
using Commands;
using Messages;
using Configuration;
using Logging;
using Game2;
using Text2;
using Nodes;

namespace App.Scenes
{
  /// <summary>
  /// Управляет показом рекламных предложений и начислением наград за них.
  /// </summary>
  internal sealed class OfferWallPresenter : ViewMediator<OfferWallPresenter>
  {
    #region Константы, статические и вложенные типы

    /// <summary>
    /// Тип начисления монет.
    /// </summary>
    private const UInt32 RewardKind = 13U;

    private const String OpenVideoAdMessage = "OpenVideoAd";

    private const String DisplayedOfferWallInfoKey = "sp_displayed_offer_wall_info";

    #endregion


    #region Поля

    /// <summary>
    /// Обёртка вокруг библиотеки, упрощающая работу с SponsorPay.
    /// </summary>
    private readonly SponsorPayBridge sponsorPay;

    /// <summary>
    /// Планировщик периодических вызовов.
    /// </summary>
    private readonly CallbackScheduler scheduler;

    /// <summary>
    /// Имя размещения.
    /// </summary>
    private readonly String placementId;

    /// <summary>
    /// Идентификатор задачи по запуску RFV.
    /// </summary>
    private readonly UInt32 taskId = 9175U;

    /// <summary>
    /// Задача по запуску RFV.
    /// </summary>
    private ExtendedEntity task;

    /// <summary>
    /// Текст для идентификации объекта внутри игровой логики.
    /// </summary>
    private readonly String bannerId = Messages2.RewardBannerId();

    /// <summary>
    /// Задача по показу баннера с запуском RFV.
    /// </summary>
    private WidgetWindowHost banner;

    /// <summary>
    /// Метка готовности задачи.
    /// </summary>
    private Boolean isReady;

    #endregion


    public OfferWallPresenter(SponsorPayBridge o, CallbackScheduler p)
    {
      sponsorPay = o;
      scheduler = p;
    }

    #region Наследуемые методы

    /// <summary>
    /// Подписывается на сообщения, которые обрабатывает объект.
    /// </summary>
    public override void Activate()
    {
      ((Context<OfferWallPresenter>) this).GetContext().Attach(this, new String[] {
        EventKey<Refreshed>.Name, EventKey<TypesRemoved>.Name,
        EventKey<RewardResultData>.Name, EventKey<Hud.StopRequest>.Name });
    }

    /// <summary>
    /// Each branch returns or is the last one, so a message is handled by at most one of the four
    /// subscribed keys.
    /// </summary>
    public override void HandleMessage(IMessage o)
    {
      if (((IMessage) o).GetKey() == EventKey<TypesRemoved>.Name)
      {
        TypesRemoved p = (o as TypesRemoved);
        // Only removal of ExtendedEntity types matters here, because the tracked task is of that
        // type.
        if (p.Types.Contains(typeof(ExtendedEntity))) { SyncTask(); }
        return;
      }
      if (((IMessage) o).GetKey() == EventKey<Hud.StopRequest>.Name)
      {
        // On stop the coin delta is requested first, then readiness is re-evaluated from scratch.
        sponsorPay.RequestCoinDelta(placementId);
        ResetReadiness();
        return;
      }
      if (((IMessage) o).GetKey() == EventKey<RewardResultData>.Name)
      {
        UInt32 p = (o as RewardResultData).rewardResult.GetBonus().Id;
        // Only reward result 5310 opens the offer wall; every other id is ignored.
        if (5310U == p)
        {
          ((Context<OfferWallPresenter>) this).GetTransform().Execute(new FetchRecordsCommand() { Step = (Int64) 1, StartIndex = (UInt32) 9129U, AutoRelease = (Boolean) false });
          sponsorPay.ShowOfferWall(placementId);
        }
        return;
      }
      if (((IMessage) o).GetKey() == EventKey<Refreshed>.Name)
      {
        sponsorPay.RequestCoinDelta(placementId);
        // With no tracked task there is nothing to re-check, so only the coin delta is requested.
        if (null != task) { ResetReadiness(); }
      }
    }

    /// <summary>
    /// Здесь мы регистрируем получателей сообщений, которые нужно получать все
    /// время жизни объекта.
    /// </summary>
    public override void GetSettings()
    {
      // All handlers are attached before Start runs; GetContext removes this same set.
      sponsorPay.OfferWallResultReceived += OnOfferWallResult;
      sponsorPay.DeltaOfCoinsReceived += OnDeltaOfCoins;

      sponsorPay.ShowBrandEngageReward(true);
      sponsorPay.ShowVcsNotifications(true);

      sponsorPay.BrandEngageRequestFailed += OnBrandEngageCompleted;
      sponsorPay.InterstitialClosed += OnOffersAvailable;
      sponsorPay.InterstitialError += OnRequestError;

      // Инициализация перед использованием.
      sponsorPay.Start();

      base.GetSettings();
    }

    /// <summary>
    /// Здесь мы разрегистрируем получателей сообщений, которые регистрировали в
    /// методе <see cref="GetSettings()"/>.
    /// </summary>
    public override void GetContext()
    {
      // Mirrors GetSettings: every handler added there is removed before the bridge is disposed.
      sponsorPay.OfferWallResultReceived -= OnOfferWallResult;
      sponsorPay.DeltaOfCoinsReceived -= OnDeltaOfCoins;

      sponsorPay.BrandEngageRequestFailed -= OnBrandEngageCompleted;
      sponsorPay.InterstitialClosed -= OnOffersAvailable;
      sponsorPay.InterstitialError -= OnRequestError;

      sponsorPay.Dispose();
    }
    #endregion


    #region Вызываемые обработчики

    /// <summary>
    /// Сверяет задачу по запуску RFV с текущим состоянием модели.
    /// </summary>
    private void SyncTask()
    {
      // The task is looked up by taskId on every sync, and the result decides whether polling
      // starts or stops.
      ExtendedEntity p = ((TrackerBase) base.GetName()).Context().Batches().GetByHandle(taskId);
      if (null == task)
      {
        if (null != p)
        {
          // Задача появилась: начинаем периодически проверять её готовность.
          task = p; scheduler.Schedule(OnTick, 1F, 0F, 0); return;
        }
        return;
      }

      // When both the tracked task and the model entry are present, nothing changes and polling
      // continues.
      if (null == p)
      {
        // Задача удалена: прекращаем проверку и убираем баннер.
        scheduler.Unschedule(OnTick); task = null; if (null != banner) { banner.Dispose(); } banner = null; return;
      }
    }

    /// <summary>
    /// Runs only while task is set, because polling is scheduled when it is assigned and
    /// unscheduled before it is cleared. Only changes matter: false to true requests offers, true
    /// to false hides the banner, and an unchanged state does nothing.
    /// </summary>
    private void OnTick(Single o)
    {
      Boolean p = task.GetParent().MeetsRequirements(((TrackerBase) base.GetName()).Context(), new ShortcutKey[0]);
      if ((false == isReady) && (p != false))
      {
        // Появилась возможность открыть баннер.
        RequestOffers();
      }
      else if (isReady && (false == p))
      {
        // Возможность открыть баннер исчезла.
        SetBannerVisible(false);
      }

      // Stored after the comparison so the next tick can detect the next change.
      isReady = p;
    }

    /// <summary>
    /// Сбрасывает метку готовности и сразу проверяет задачу заново.
    /// </summary>
    private void ResetReadiness()
    {
      // Clearing isReady before the immediate tick turns a task that is still available into a
      // false-to-true change, so offers are requested again.
      if (null != task) { isReady = false; OnTick(0F); }
    }

    /// <summary>
    /// Обработчик результата показа рекламных предложений.
    /// </summary>
    private void OnOfferWallResult(String o)
    {
      // The welcome window is attempted on every close; ShowWelcomeWindow shows it only until the
      // flag is set.
      ShowWelcomeWindow();

      sponsorPay.RequestCoinDelta(placementId);
    }

    /// <summary>
    /// Начисляет полученные монеты.
    /// </summary>
    private void OnDeltaOfCoins(object o, SponsorPayBridge.DeltaOfCoinsEventArgs p)
    {
      // Rounds half away from zero: 2.5 becomes 3 and 2.4 becomes 2. Zero and negative results
      // credit nothing.
      Int64 q = (Int64) Math.Round(p.GetAmount(), MidpointRounding.AwayFromZero);
      if (0 < q)
      {
        ((Context<OfferWallPresenter>) this).GetTransform().Execute(new FetchRecordsCommand() { Step = q, StartIndex = (UInt32) RewardKind });
        ((Context<OfferWallPresenter>) this).GetTransform().Execute(new ApplyRequest() { Mode = NotifyKind.Currency });
      }
    }

    /// <summary>
    /// Один раз показывает окно с описанием рекламных предложений.
    /// </summary>
    private void ShowWelcomeWindow()
    {
      // The flag is written only by MarkWelcomeShown from the window's event, so the window is
      // offered again until that event fires.
      if (0 == PlayerPrefs.GetInt(Messages2.WelcomeShownKey(), (int) 0)) 
      {
        WidgetWindowHost.WidgetSettings p, q;
        q = new WidgetWindowHost.WidgetSettings();
        PropertyBag r = new PropertyBag(new PropertyBag[0]);
        r.Put(Messages2.TitleParam(), ((TrackerBase) base.GetName()).Cache().Localize(Messages2.TitleText()));
        r.Put(Messages2.MessageParam(), ((TrackerBase) base.GetName()).Cache().Localize(Messages2.MessageText()));
        r.Put(Messages2.ButtonParam(), ((TrackerBase) base.GetName()).Cache().Localize(Messages2.ButtonText()));
        q.InitialData = r;

        q.SpriteSettings = (new WidgetWindowHost.SpriteTarget[] {
          new WidgetWindowHost.SpriteTarget() { SpriteName = Messages2.WelcomeSprite() }
        }); q.OnEvent = MarkWelcomeShown;
        p = q;

        ((Dispatcher) ((Context<OfferWallPresenter>) this).GetContext()).Dispatch(new SceneRequest(new WidgetWindowHost(base.GetName(), Messages2.WelcomeWindow(), p), null, null));
      }
    }

    /// <summary>
    /// Запрашивает рекламные предложения.
    /// </summary>
    private void RequestOffers()
    {
      sponsorPay.RequestBrandEngageOffers(placementId, true);
    }

    /// <summary>
    /// Просмотр завершён, баннер больше не нужен.
    /// </summary>
    private void OnBrandEngageCompleted(String o)
    {
      SetBannerVisible(false);
    }

    private void OnOffersAvailable(Boolean o)
    {
      if (o) { SetBannerVisible(true); }
      else { SetBannerVisible(false); }
    }

    /// <summary>
    /// Ошибка запроса: убираем баннер и запрашиваем предложения заново.
    /// </summary>
    private void OnRequestError(String o)
    {
      // The coin delta is requested before the banner is hidden and offers are requested again.
      sponsorPay.RequestCoinDelta(placementId);
      SetBannerVisible(false);

      RequestOffers();
    }

    /// <param name="o">Показать баннер или убрать его.</param>
    private void SetBannerVisible(Boolean o)
    {
      if (o)
      {
        // At most one banner exists; showing it again while it is up does nothing.
        if (null == banner)
        {
          banner = new WidgetWindowHost(base.GetName(), bannerId,
            new WidgetWindowHost.WidgetSettings() { OnEvent = OnBannerEvent });

          banner.View();
        }
      }
      else if (null != banner) { banner.Dispose(); banner = null; }
    }

    /// <summary>
    /// Static because it touches only PlayerPrefs.
    /// </summary>
    private static void MarkWelcomeShown(object o, PayloadEventArgs p)
    {
      PlayerPrefs.SetInt(Messages2.WelcomeShownKey(), (int) 1);
    }

    /// <summary>
    /// Нажатие на баннер запускает просмотр рекламы.
    /// </summary>
    private void OnBannerEvent(object o, PayloadEventArgs p)
    {
      // Only the watch button label starts the video; other banner events are ignored.
      if (false == String.Equals(p.GetLabel(), Messages2.WatchButtonLabel())) {}
      else
      {
        sponsorPay.BeginBrandEngage();
      }
    }

    #endregion
  }
}
