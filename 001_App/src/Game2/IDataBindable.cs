using UnityEngine;

namespace Game2
{
    /// <summary>
    /// A placed object told when it is shown (A), when it is released (a) and when a tap selects
    /// it.
    /// </summary>
    public interface IDataBindable
    {
        void A();
        void a();
        void OnSelected(Transform selectedObject);
    }
}
