/*
 * Declares typed collection and enumerator contracts for UnitRecord and AreaRect, shaped like the
 * non-generic ICollection and IEnumerator and extended by the list interfaces in App.Threading,
 * plus a two-way ClientConfig transform and a float sink.
 */
using Common2;
namespace Commands
{
    public interface IRecordCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(UnitRecord[] array, int index);
        /// <summary>
        /// The returned type has MoveNext and Current, so foreach works over an IRecordCollection.
        /// </summary>
        IRecordEnumerator GetEnumerator();
    }
    public interface IPairCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(AreaRect[] array, int index);
        IPairEnumerator GetEnumerator();
    }
    public interface IRecordEnumerator
    {
        UnitRecord Current { get; }
        bool MoveNext();
        void Reset();
    }
    public interface IPairEnumerator
    {
        AreaRect Current { get; }
        bool MoveNext();
        void Reset();
    }
    public interface IVectorTransform
    {
        ClientConfig Transform(ClientConfig x);
        ClientConfig InverseTransform(ClientConfig x);
    }
    public interface IScalarSink
    {
        void Write(float destination);
    }
}
