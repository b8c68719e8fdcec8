/*
 * Declares typed list contracts, one per element type, each shaped like the non-generic IList over
 * its element: IsFixedSize, IsReadOnly, a read-only indexer, a Set write method, and IndexOf,
 * LastIndexOf, Contains, Insert, Remove, RemoveAt and Clear. IUnitList, ISingleList, IDoubleList,
 * IUnitRecordList and IPairCollectionList inherit Count, CopyTo and a typed enumerator over their
 * element type from their base collections.
 */
using App.Core;
using Commands;
using Common2;
namespace App.Threading
{
    /// <summary>
    /// Elements are ListItem2, the type IUnitCollection copies and IUnitEnumerator2 yields;
    /// ListItem elements belong to IStringList.
    /// </summary>
    public interface IUnitList : IUnitCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        /// <summary>
        /// As in every list interface in this file, the indexer has only a getter, so writes go
        /// through the Set method, here SetUnit(index, value), not list[index] = value.
        /// </summary>
        ListItem2 this[int index] { get; }
        void SetUnit(int index, ListItem2 value);
        int IndexOf(ListItem2 value);
        void Clear();
        bool Contains(ListItem2 value);
        int LastIndexOf(ListItem2 value);
        /// <summary>
        /// Insert takes the position first and the value second, the same order SetUnit uses.
        /// </summary>
        void Insert(int index, ListItem2 value);
        /// <summary>
        /// Remove takes a value and returns nothing, so its result doesn't say whether a match was
        /// found; RemoveAt removes by position instead.
        /// </summary>
        void Remove(ListItem2 value);
        void RemoveAt(int index);
    }
    public interface ISingleList : ISingleCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        float this[int index] { get; }
        void SetSingle(int index, float value);
        int IndexOf(float value);
        void Clear();
        bool Contains(float value);
        int LastIndexOf(float value);
        void Insert(int index, float value);
        void Remove(float value);
        void RemoveAt(int index);
    }
    public interface IPairList : IListOf
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        Complex this[int index] { get; }
        void SetPair(int index, Complex value);
        int IndexOf(Complex value);
        void Clear();
        bool Contains(Complex value);
        int LastIndexOf(Complex value);
        void Insert(int index, Complex value);
        void Remove(Complex value);
        void RemoveAt(int index);
    }
    /// <summary>
    /// Elements are ClientConfig, the type IVectorTransform maps to and from.
    /// </summary>
    public interface IVectorList : ICsList
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        ClientConfig this[int index] { get; }
        void SetVector(int index, ClientConfig value);
        int IndexOf(ClientConfig value);
        void Clear();
        bool Contains(ClientConfig value);
        int LastIndexOf(ClientConfig value);
        void Insert(int index, ClientConfig value);
        void Remove(ClientConfig value);
        void RemoveAt(int index);
    }
    /// <summary>
    /// Elements are AreaRect, the type IPairCollection copies and IPairEnumerator yields.
    /// </summary>
    public interface IPairCollectionList : IPairCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        AreaRect this[int index] { get; }
        void SetPairAt(int index, AreaRect value);
        int IndexOf(AreaRect value);
        void Clear();
        bool Contains(AreaRect value);
        int LastIndexOf(AreaRect value);
        void Insert(int index, AreaRect value);
        void Remove(AreaRect value);
        void RemoveAt(int index);
    }
    public interface IStringList : IItemList
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        ListItem this[int index] { get; }
        void SetString(int index, ListItem value);
        int IndexOf(ListItem value);
        void Clear();
        bool Contains(ListItem value);
        int LastIndexOf(ListItem value);
        void Insert(int index, ListItem value);
        void Remove(ListItem value);
        void RemoveAt(int index);
    }
    /// <summary>
    /// The double counterpart of ISingleList; IDoubleCollection supplies its count, copy and
    /// enumerator.
    /// </summary>
    public interface IDoubleList : IDoubleCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        double this[int index] { get; }
        void SetDouble(int index, double value);
        int IndexOf(double value);
        void Clear();
        bool Contains(double value);
        int LastIndexOf(double value);
        void Insert(int index, double value);
        void Remove(double value);
        void RemoveAt(int index);
    }
    public interface IIntList : IIntCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        int this[int index] { get; }
        void SetInt(int index, int value);
        int IndexOf(int value);
        void Clear();
        bool Contains(int value);
        int LastIndexOf(int value);
        void Insert(int index, int value);
        void Remove(int value);
        void RemoveAt(int index);
    }
    public interface IPairListView : IElementCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        Element this[int index] { get; }
        void SetPairView(int index, Element value);
        int IndexOf(Element value);
        void Clear();
        bool Contains(Element value);
        int LastIndexOf(Element value);
        void Insert(int index, Element value);
        void Remove(Element value);
        void RemoveAt(int index);
    }
    public interface IRecordList : IElementList
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        Element2 this[int index] { get; }
        void SetRecord(int index, Element2 value);
        int IndexOf(Element2 value);
        void Clear();
        bool Contains(Element2 value);
        int LastIndexOf(Element2 value);
        void Insert(int index, Element2 value);
        void Remove(Element2 value);
        void RemoveAt(int index);
    }
    /// <summary>
    /// Elements are UnitRecord, the type IRecordCollection copies and IRecordEnumerator yields.
    /// </summary>
    public interface IUnitRecordList : IRecordCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        UnitRecord this[int index] { get; }
        void SetUnitRecord(int index, UnitRecord value);
        int IndexOf(UnitRecord value);
        void Clear();
        bool Contains(UnitRecord value);
        int LastIndexOf(UnitRecord value);
        void Insert(int index, UnitRecord value);
        void Remove(UnitRecord value);
        void RemoveAt(int index);
    }
}
