/*
 * Declares the scene layer's handler contracts, each taking models to show or assign, along with a
 * shared static lookup table, a pooling contract, and a raycast picker that fills a PickResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Handlers;
using Models;
using Nodes;
using UnityEngine;
namespace App.Scenes
{
    public interface IDescriptorHandler
    {
        void SetPaymentProducts(IEnumerable<TextEntry> pdSyncReturns);
    }
    public interface ICategoryProvider
    {
        void Assign(ICollection<LinkedNode> kits, ICollection<Unit> items);
        void Add2(LinkedNode kitResult);
        void Remove2(ICollection<Component2> skills);
        [System.Reflection.Obfuscation(Exclude = true)]
        event EventHandler<EventArgs> OnCategoryChanged;
    }
    public interface IItemHandler
    {
        void AssignOfferItem(Unit item);
    }
    public interface IEntryWriter
    {
        void OnQuestStateChanged(TimedRecord mailBox, Quality type);
        void GetPropertyBag();
    }
    public interface IListHandler
    {
        void SetQuests(List<TimedRecord> mailboxes);
    }
    internal class CatalogRegistry
    {
        /// <summary>
        /// Static, so one dictionary is shared by every caller; as a reference-type field with no
        /// initializer it is null until some code assigns it.
        /// </summary>
        internal static Dictionary<string, int> Lookup;
    }
    public interface IEntityHandler
    {
        void Show(IEnumerable<MapItem> questlines);
    }
    /// <summary>
    /// A struct, so each PickResult is copied on assignment; its default holds a null Picker and
    /// Target and a Distance of 0.
    /// </summary>
    public struct PickResult
    {
        public IRayPicker Picker;
        public Transform Target;
        public float Distance;
    }
    public interface IRayPicker
    {
        /// <summary>
        /// The default mask 2147483647 is 0x7FFFFFFF, bits 0 to 30 set, so an omitted mask covers
        /// Unity layers 0 to 30 and leaves out layer 31.
        /// </summary>
        bool Raycast(Ray ray, out PickResult hitObject, int layerMask = 2147483647);
    }
    public interface IPoolable
    {
        bool IsActive();
        bool IsLocked();
        void Release();
    }
    public interface IBatchHandler
    {
        void SetItems(ICollection<NodeGroup2> targetsDefinitions);
        void RemoveItems(ICollection<NodeGroup2> targetsDefinitions);
        void SelectItem(NodeGroup2 targetDefinition);
    }
    public interface IRowHandler
    {
        void BindQuest(TimedRecord mailBox);
    }
    public interface IMeshHandler
    {
        void SetCategoryList(IEnumerable<LinkedNode> kitResults);
        void SetProduct(Slot skillResult);
    }
    public interface IEnumerableHandler
    {
        void SetHarvestLevel(IEnumerable<SceneNode> selectionDefinitions);
    }
    public interface IMapHandler
    {
        void SetRewards(IDictionary<GroupRecord, Unit> purchasablesToItemDef);
    }
}
