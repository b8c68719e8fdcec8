/*
 * Declares core contracts: a record source that opens, refreshes and closes and tests, adds and
 * removes IDeliverable items, several small enums, and typed enumerator and collection interfaces
 * over ListItem, ListItem2, float and double.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Logging;
namespace App.Core
{
    public interface IRecordSource : IDisposable
    {
        string GetTitle();
        float GetLabel();
        void Open();
        void Refresh();
        void Close();
        bool Contains(IDeliverable item);
        bool ContainsAll(IEnumerable<IDeliverable> Nodes);
        bool Remove(IDeliverable item);
        bool Add(IDeliverable item);
        void Flush();
        /// <summary>
        /// Both bounds are ushort, so each lies from 0 to 65535.
        /// </summary>
        void SetRange(ushort start, ushort end);
        void Reset();
        void Bind(object target);
    }
    [Serializable]
    public enum DataKind
    {
        /// <summary>
        /// Unknown is 0, so an unset DataKind field or default(DataKind) reads as Unknown.
        /// </summary>
        Unknown = 0,
        Text = 1,
        Binary = 2
    }
    [Serializable]
    public enum SyncMode
    {
        Manual = 0,
        Automatic = 1
    }
    public enum OperatorToken
    {
        /// <summary>
        /// Symbol members carry their character's code, e.g. Plus = 43 for '+' and Equals = 61 for
        /// '=', so (OperatorToken)'+' gives Plus; None at 0 is the default value.
        /// </summary>
        None = 0,
        Ampersand = 38,
        Pipe = 124,
        Caret = 94,
        BrokenBar = 166,
        Extended252 = 252,
        Extended222 = 222,
        Extended161 = 161,
        Equals = 61,
        Exclamation = 33,
        GreaterThan = 62,
        Extended190 = 190,
        LessThan = 60,
        /// <summary>
        /// Shares 252 with Extended252, so a value of 252 cannot tell the two apart and ToString
        /// may return either name.
        /// </summary>
        Extended252Alt = 252,
        Plus = 43,
        Minus = 45,
        Asterisk = 42,
        Semicolon = 59,
        Percent = 37,
        Slash = 47,
        Extended255 = 255,
        Question = 63,
        Colon = 58,
        Extended186 = 186,
        Extended171 = 171,
        Extended173 = 173,
        Extended170 = 170,
        Extended187 = 187,
        Extended175 = 175,
        Extended165 = 165,
        /// <summary>
        /// Operators FormulaCompiler.Compile names directly; they have no character code.
        /// </summary>
        Power = 256,
        /// <summary>
        /// These values start past 255, above any one-byte code, so none collides with a
        /// character-coded member.
        /// </summary>
        FloorDivide = 257,
        GreaterOrEqual = 258,
        LessOrEqual = 259,
        FloorDivideAssign = 260,
        Not = 261,
    }
    public enum LoadState
    {
        Idle = 0,
        Loading = 1,
        Loaded = 2
    }
    public interface IUnitEnumerator
    {
        ListItem Current { get; }
        bool MoveNext();
        void Reset();
    }
    public interface IDoubleEnumerator
    {
        double Current { get; }
        bool MoveNext();
        void Reset();
    }
    public interface IUnitEnumerator2
    {
        ListItem2 Current { get; }
        bool MoveNext();
        void Reset();
    }
    public interface ISingleEnumerator
    {
        float Current { get; }
        bool MoveNext();
        void Reset();
    }
    /// <summary>
    /// Shaped like the non-generic ICollection with a typed CopyTo; since GetEnumerator returns a
    /// type with MoveNext and Current, foreach works on it by pattern.
    /// </summary>
    public interface ISingleCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(float[] array, int index);
        ISingleEnumerator GetEnumerator();
    }
    public interface IDoubleCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(double[] array, int index);
        IDoubleEnumerator GetEnumerator();
    }
    public interface IUnitCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(ListItem2[] array, int index);
        IUnitEnumerator2 GetEnumerator();
    }
}
