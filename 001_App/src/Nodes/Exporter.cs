/*
 * Node tied to a ChunkRef entity. Attach looks the ChunkRef up by Depth in the store's Section20,
 * sets the context as parent, stores the entity, and then registers the node in the context's
 * Buffers list and its Indexes. GetParent returns that entity, cached on first use.
 */
using System;
using Behaviors;
using ProtoBuf;
using global::Core;
using global::Handlers;
using global::AnimationData;
using global::Models;
namespace Nodes
{
    [ProtoBuf.ProtoContractAttribute()]
    public sealed class Exporter : Handlers.QuantifiedNode
    {
        private Handlers.ChunkRef chunk = default(Handlers.ChunkRef);
        /// <summary>
        /// Casts the base entity to ChunkRef and caches it; while the entity is null, the cast is
        /// repeated on each call.
        /// </summary>
        public Handlers.ChunkRef GetParent()
        {
            if ((null == ((object)(this.chunk))))
            {
                this.chunk = ((Handlers.ChunkRef)((object)(this.entity)));
            }
            return this.chunk;
        }
        /// <summary>
        /// Goes through Sessions.MessageBase because this class's own GetParent returns the
        /// ChunkRef; returns null until Attach has set the context.
        /// </summary>
        public Models.PrimaryItemList GetKind()
        {
            if ((null == ((object)(((Sessions.MessageBase)(this)).GetParent()))))
            {
                return null;
            }
            return ((Sessions.MessageBase)(this)).GetParent().Buffers();
        }
        /// <summary>
        /// Returns the one static array, so every caller shares the same instance.
        /// </summary>
        internal override System.Type[] GetBindingTypes()
        {
            return bindingTypes;
        }
        /// <summary>
        /// This node type always reports LoadState.Stale.
        /// </summary>
        internal override Core.ObjectContext.LoadState GetBinding()
        {
            return Core.ObjectContext.LoadState.Stale;
        }
        internal Exporter()
        {
        }
        internal override void Attach(Core.ObjectContext o)
        {
            if ((null == ((object)(o))))
            {
                return;
            }
            else
            {
                // A Depth of 0 means no entity. A nonzero Depth not found in Section20 makes
                // Attach return before SetParent, leaving the exporter unregistered.
                Handlers.ChunkRef p = null;
                if ((0u < this.Depth))
                {
                    p = o.Store.Section20().Find(this.Depth);
                    if ((null == ((object)(p))))
                    {
                        return;
                    }
                }
                ((Sessions.MessageBase)(this)).SetParent(o);
                if ((0u < this.Depth) && (null != ((object)(o))))
                {
                    this.SetEntity(((Core.ModelEntity)(p)));
                }
                // Must follow SetParent, since GetKind reads the parent to find the Buffers list.
                this.GetKind().Register(this);
                o.Indexes().Register(((Handlers.QuantifiedNode)(this)));
            }
        }
        private static System.Type[] bindingTypes = new System.Type[] {
                typeof(Handlers.QuantifiedNode),
                typeof(Exporter)};
    }
}
