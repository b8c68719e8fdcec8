/*
 * Declares plain data holders and message types, plus service-locator classes that build those
 * messages and send them through the Dispatcher returned by base.Resolve(). Sequencer turns its
 * stored timestamp into either a purchase request or a ping through SignedApiClient and reports
 * the outcome as a RecordChangeMessage. PeerUpdateSender wraps an entity and a context into a
 * PeerUpdateMessage. BatchDispatcher creates ProducerEffect objects from link bindings, runs a
 * caller action on each, and sends those with a non-zero parent in a BatchMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Threading;
using Core;
using Handlers;
using Logging;
using Models;
using Nodes;
using Sessions;

namespace Archive
{
    /// <summary>
    /// Holds two SendStatus values that any code can read but only this assembly can set.
    /// </summary>
    public sealed class RoutingTable
    {
        #region 字段
        private SendStatus primary;
        private SendStatus secondary;
        #endregion

        #region 属性
        public SendStatus Primary() { return this.primary; }

        internal void SetPrimary(SendStatus value) { this.primary = value; }

        public SendStatus Secondary() { return this.secondary; }

        internal void SetSecondary(SendStatus value) { this.secondary = value; }
        #endregion
    }

    /// <summary>
    /// Bag of session values with public getters and assembly-internal setters; nothing in this
    /// class fills or checks them.
    /// </summary>
    public sealed class SessionState
    {
        #region 字段
        private Dictionary<IEntityContainer, IList> itemsByKey;
        private SendStatus owner;
        private long version;
        private string label;
        private Action<OperationResult> callback;
        #endregion

        #region 属性
        public Dictionary<IEntityContainer, IList> ItemsByKey
        {
            get { return this.itemsByKey; }
            internal set { this.itemsByKey = value; }
        }

        public SendStatus Owner
        {
            get { return this.owner; }
            internal set { this.owner = value; }
        }

        public long Version
        {
            get { return this.version; }
            internal set { this.version = value; }
        }

        public string Label
        {
            get { return this.label; }
            internal set { this.label = value; }
        }

        public Action<OperationResult> Callback
        {
            get { return this.callback; }
            internal set { this.callback = value; }
        }
        #endregion
    }

    /// <summary>
    /// Carries the result and response of a Sequencer request to Dispatcher listeners.
    /// </summary>
    public sealed class RecordChangeMessage : DataModel<RecordChangeMessage>
    {
        #region 字段
        public Priority Kind;
        public PurchaseInfo Payload;
        #endregion
    }

    public sealed class Sequencer : ServiceLocator<Sequencer>
    {
        #region 字段
        private readonly SignedApiClient client;
        /// <summary>
        /// Null until a successful purchase response supplies an Id; its state decides whether
        /// Publish sends a purchase or a ping.
        /// </summary>
        private long? timestamp = null;
        #endregion

        #region 构造函数
        public Sequencer(SignedApiClient client)
        {
            this.client = client;
        }
        #endregion

        #region 公共函数
        public void SetTimestamp(long? value)
        {
            this.timestamp = value;
        }

        public void Clear()
        {
        }

        public void Flush()
        {
        }

        /// <summary>
        /// With no timestamp, sends a purchase whose Id is null; with a timestamp, sends a ping
        /// carrying it. Either way the callback forwards the result and response as a
        /// RecordChangeMessage, whatever the result was.
        /// </summary>
        public void Publish()
        {
            PurchaseInfo info = new PurchaseInfo { Id = this.timestamp };
            if (this.timestamp == null)
            {
                this.client.SendPurchase(info, delegate(Priority result, PurchaseInfo response)
                {
                    if (result == Priority.Success)
                    {
                        // Only a Success result stores the returned Id; on any other result the
                        // timestamp stays null, so the next Publish sends a purchase again.
                        this.SetTimestamp(response.Id);
                    }
                    ((Dispatcher)base.Resolve()).Send(new RecordChangeMessage { Kind = result, Payload = response });
                });
                return;
            }
            this.client.SendPing(info, delegate(Priority result, PurchaseInfo response)
            {
                ((Dispatcher)base.Resolve()).Send(new RecordChangeMessage { Kind = result, Payload = response });
            });
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void Stop()
        {
        }

        public void Close()
        {
        }

        public void Open()
        {
        }

        public void Reset()
        {
        }
        #endregion
    }

    public sealed class PeerUpdateMessage : DataModel<PeerUpdateMessage>
    {
        #region 字段
        public Entity Kind;
        public Context Detail;
        #endregion
    }

    public sealed class PeerUpdateSender : ServiceLocator<PeerUpdateSender>
    {
        #region 公共函数
        /// <summary>
        /// Sends the entity as Kind and the context as Detail.
        /// </summary>
        public void Notify(Entity entity, Context detail)
        {
            ((Dispatcher)base.Resolve()).Send(new PeerUpdateMessage { Detail = detail, Kind = entity });
        }
        #endregion
    }

    public sealed class BatchMessage : DataModel<BatchMessage>
    {
        #region 字段
        public ICollection<ProducerEffect> Items;
        public object Context;
        #endregion
    }

    public sealed class BatchDispatcher : ServiceLocator<BatchDispatcher>
    {
        #region 静态字段
        private const ushort DefaultCount = 1;
        #endregion

        #region 公共函数
        /// <summary>
        /// Creates an effect for the binding through ObjectContext.Add4 and, if one came back, runs
        /// the action on it before any message is sent. A one-item BatchMessage goes out only when
        /// the effect's parent is non-zero. The effect is returned either way, or null when none
        /// was created.
        /// </summary>
        public ProducerEffect Dispatch(LinkBinding binding, object context, Action<ProducerEffect> action)
        {
            ProducerEffect effect = ObjectContext.Add4<ProducerEffect>((ModelEntity)binding);
            if (default(MessageBase) != effect)
            {
                if (action != null)
                {
                    action(effect);
                }
                if (effect.GetParent() != 0)
                {
                    ((Dispatcher)base.Resolve()).Send(new BatchMessage
                    {
                        Items = new ReadOnlyList2<ProducerEffect>(new List<ProducerEffect>
                        {
                            effect
                        }),
                        Context = context
                    });
                }
            }
            return effect;
        }

        /// <summary>
        /// Batch form of Dispatch: the action runs on every created effect, but only effects with a
        /// non-zero parent are kept, returned and sent together in one BatchMessage. When none
        /// qualify, no message is sent and an empty list comes back.
        /// </summary>
        public List<ProducerEffect> DispatchAll(IEnumerable<LinkBinding> bindings, object context, Action<ProducerEffect> action)
        {
            List<ProducerEffect> list = new List<ProducerEffect>();
            foreach (LinkBinding binding in bindings)
            {
                ProducerEffect effect = ObjectContext.Add4<ProducerEffect>((ModelEntity)binding);
                if (default(MessageBase) != effect)
                {
                    if (action != null)
                    {
                        action(effect);
                    }
                    if (effect.GetParent() != 0)
                    {
                        list.Add(effect);
                    }
                }
            }
            if (0 < list.Count)
            {
                ((Dispatcher)base.Resolve()).Send(new BatchMessage
                {
                    Items = new ReadOnlyList2<ProducerEffect>(list),
                    Context = context
                });
            }
            return list;
        }
        #endregion
    }

    /// <summary>
    /// Service-locator entry that exposes one ReportOptions instance through a public read-only
    /// field.
    /// </summary>
    public sealed class DocumentHandle : ServiceLocator<DocumentHandle>
    {
        #region 字段
        public readonly ReportOptions document;
        #endregion

        #region 构造函数
        public DocumentHandle(ReportOptions document)
        {
            this.document = document;
        }
        #endregion
    }

    /// <summary>
    /// Message carrying several Unit items together with a caller-supplied context.
    /// </summary>
    public sealed class ItemBatchMessage : DataModel<ItemBatchMessage>
    {
        #region 字段
        public ICollection<Unit> items;
        public object context;
        #endregion
    }

    public sealed class ItemMessage : DataModel<ItemMessage>
    {
        #region 字段
        public Unit item;
        public object context;
        #endregion
    }

    /// <summary>
    /// Message carrying one Unit with its source QuantifiedNode, a count and a caller-supplied
    /// context.
    /// </summary>
    public sealed class ItemWithTagMessage : DataModel<ItemWithTagMessage>
    {
        #region 字段
        public Unit item;
        public QuantifiedNode source;
        public int count;
        public object context;
        #endregion
    }
}
