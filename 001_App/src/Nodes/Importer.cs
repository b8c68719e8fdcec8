/*
 * Node tied to a Models.ScaleSetting entity. Attach looks the ScaleSetting up by Depth in the
 * store's Section9, sets the context as parent, stores the entity, and then registers the node in
 * the context's Columns list and its Indexes. GetParent returns that entity, cached on first use.
 */
using System;
using Behaviors;
using ProtoBuf;
using global::Core;
using global::Handlers;
using global::Models;
using global::AnimationData;
namespace Nodes
{
    [ProtoBuf.ProtoContractAttribute()]
    public sealed class Importer : Handlers.QuantifiedNode
    {
        private Models.ScaleSetting scale = default(Models.ScaleSetting);
        /// <summary>
        /// Casts the base entity to ScaleSetting and caches it; while the entity is null, the cast
        /// is repeated on each call.
        /// </summary>
        public Models.ScaleSetting GetParent()
        {
            if ((null == ((object)(this.scale))))
            {
                this.scale = ((Models.ScaleSetting)((object)(this.entity)));
            }
            return this.scale;
        }
        /// <summary>
        /// Goes through Sessions.MessageBase because this class's own GetParent returns the
        /// ScaleSetting; returns null until Attach has set the context.
        /// </summary>
        public Models.SecondaryItemList GetKind()
        {
            if ((null == ((object)(((Sessions.MessageBase)(this)).GetParent()))))
            {
                return null;
            }
            return ((Sessions.MessageBase)(this)).GetParent().Columns();
        }
        /// <summary>
        /// Returns the one static array, so every caller shares the same instance.
        /// </summary>
        internal override System.Type[] GetBindingTypes()
        {
            return bindingTypes;
        }
        /// <summary>
        /// This node type always reports LoadState.Unknown.
        /// </summary>
        internal override Core.ObjectContext.LoadState GetBinding()
        {
            return Core.ObjectContext.LoadState.Unknown;
        }
        internal Importer()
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
                // A Depth of 0 means no entity. A nonzero Depth not found in Section9 makes Attach
                // return before SetParent, leaving the importer unregistered.
                Models.ScaleSetting p = null;
                if ((0u < this.Depth))
                {
                    p = o.Store.Section9().Find(this.Depth);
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
                // Must follow SetParent, since GetKind reads the parent to find the Columns list.
                this.GetKind().Register(this);
                o.Indexes().Register(((Handlers.QuantifiedNode)(this)));
            }
        }
        private static System.Type[] bindingTypes = new System.Type[] {
                typeof(Handlers.QuantifiedNode),
                typeof(Importer)};
    }
}
