using System;
using System.Collections.Generic;
using Configuration;
using Hud;
using App.Threading;
using App.Actions;
using Commands;
using Messages;
using Logging;
using Nodes;

namespace App.Scenes
{
  /// <summary>
  /// Начисляет пользователю монеты за очки, полученные от Tapjoy за рекламные
  /// предложения.
  /// </summary>
  internal sealed class RewardQueuePresenter : ViewMediator<RewardQueuePresenter> 
  {
    #region Константы, вложенные типы и структуры

    /// <summary>
    /// Тип начисления монет.
    /// </summary>
    private const UInt32 RewardKind = 13U;

    private struct PendingReward
    {
      public Int32 Amount;
    }

    #endregion

    #region Поля экземпляра

    /// <summary>
    /// Обёртка вокруг библиотеки, упрощающая работу с Tapjoy.
    /// </summary>
    private readonly TapjoyBridge tapjoy;

    /// <summary>
    /// Награды, ожидающие списания очков.
    /// </summary>
    private readonly Queue<PendingReward> pendingRewards = new Queue<PendingReward>();
    #endregion


    public RewardQueuePresenter(TapjoyBridge o)
    {
      tapjoy = o;
    }

    #region Наследуемые методы

    /// <summary>
    /// Подписывается на сообщения, которые обрабатывает объект.
    /// </summary>
    public override void Activate()
    {
      ((Context<RewardQueuePresenter>) this).GetContext().Attach(this, new String[] {
        EventKey<RewardResultData>.Name, EventKey<Hud.StopRequest>.Name, EventKey<Refreshed>.Name });
    }

    public override void HandleMessage(IMessage o)
    {
      if (((IMessage) o).GetKey() == EventKey<Hud.StopRequest>.Name) { tapjoy.RequestTapPoints(); }
      else if (((IMessage) o).GetKey() == EventKey<RewardResultData>.Name)
      {
        // Only reward result 8052 opens the Tapjoy offers.
        if ((o as RewardResultData).rewardResult.GetBonus().Id == 8052U) { tapjoy.ShowOffers(); }
      }
      else if (((IMessage) o).GetKey() == EventKey<Refreshed>.Name)
      {
        // On refresh it reconnects before asking for the point balance.
        tapjoy.Connect();
        tapjoy.RequestTapPoints();
      }
    }

    /// <summary>
    /// Здесь мы регистрируем получателей сообщений, которые нужно получать все
    /// время жизни объекта.
    /// </summary>
    public override void GetSettings()
    {
      tapjoy.TapPointsReceived += OnTapPointsReceived;
      tapjoy.TapPointsSpent += OnTapPointsSpent;

      base.GetSettings();
    }

    /// <summary>
    /// Здесь мы разрегистрируем получателей сообщений, которые регистрировали в
    /// методе <see cref="GetSettings()"/>.
    /// </summary>
    public override void GetContext()
    {
      tapjoy.TapPointsReceived -= OnTapPointsReceived;
      tapjoy.TapPointsSpent -= OnTapPointsSpent;

      tapjoy.Dispose();
    }
    #endregion


    #region Вызываемые обработчики

    /// <summary>
    /// Only positive balances are queued. A spend starts only when the queue was empty before, so
    /// at most one SpendPoints call is outstanding.
    /// </summary>
    private void OnTapPointsReceived(object o, TapjoyBridge.TapPointsEventArgs p)
    {
      if (0 < p.GetPoints())
      {
        pendingRewards.Enqueue(new PendingReward() { Amount = p.GetPoints() });
        if (1 == pendingRewards.Count) { SpendNextReward(); }
      }
    }

    /// <summary>
    /// Очки списаны, начисляем за них награду.
    /// </summary>
    private void OnTapPointsSpent(object o, TapjoyBridge.TapPointsEventArgs p)
    {
      GrantReward();
    }

    /// <summary>
    /// Списывает очки за первую награду в очереди.
    /// </summary>
    private void SpendNextReward()
    {
      if (0 < pendingRewards.Count)
      {
        PendingReward o = pendingRewards.Peek();
        // Peek, not Dequeue: the entry stays at the head until the spent callback confirms it.
        tapjoy.SpendPoints(o.Amount);
      }
    }

    /// <summary>
    /// Назначаем приложению монеты в награду за просмотр виджета.
    /// </summary>
    private void GrantReward()
    {
      // Expects a spend to be pending, because Dequeue throws on an empty queue.
      PendingReward o = pendingRewards.Dequeue();
      ((Context<RewardQueuePresenter>) this).GetTransform().Execute(new FetchRecordsCommand() { Step = o.Amount, StartIndex = (UInt32) RewardKind });
      ((Context<RewardQueuePresenter>) this).GetTransform().Execute(new ApplyRequest() { Mode = NotifyKind.Currency });

      // Moves on to the next queued reward, keeping spends one at a time and in order.
      SpendNextReward();
    }
    #endregion
  }
}
