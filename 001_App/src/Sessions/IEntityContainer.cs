using System;
using System.Collections;
using System.Collections.Generic;

namespace Sessions
{
    /// <summary>
    /// An entity store of an object context. GetType is the entity type it stores; GetLocation
    /// here is its load state, and the id is read through Core.IResourceInfo.GetLocation.
    /// </summary>
    public interface IEntityContainer : Core.IResourceInfo
    {
        new Core.ObjectContext.LoadState GetLocation();

        /// <summary>
        /// A list of the stored entities, for serializing.
        /// </summary>
        IList CreateList();

        IEnumerable<Handlers.QuantifiedNode> A(bool filtered);

        /// <summary>
        /// Marks the pending changes as due.
        /// </summary>
        void Commit();

        /// <summary>
        /// Drops every stored entity.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Returns the entity type when the store held the handle, otherwise null.
        /// </summary>
        Type Deactivate(uint handle);

        Type Remove(uint handle);
    }
}
