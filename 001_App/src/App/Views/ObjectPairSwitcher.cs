/*
 * Pairs each key with a primary and a secondary GameObject and shows one of the two per key. The
 * constructor maps keys to objects by position and hides objects that have no key. SetSelection
 * shows the secondary object for selected keys and the primary object for the rest, then refreshes
 * the UI panels of every mapped object. GetPrimary, GetSecondary and FindKey look up in either
 * direction, and Dispose empties the maps.
 */
namespace App.Views
{

    /// <summary>
    /// Class ObjectPairSwitcher.
    /// </summary>
    /// <remarks>This class is used to switch different lists of GameObjects active or deactive</remarks>
    /// <typeparam name="T">Der Typ für die Indizierung der Listen.</typeparam>
    public class ObjectPairSwitcher<T> : System.IDisposable
       where T : Handlers.QuantifiedNode
    {
        #region Fields

        /// <summary>
        /// The lists
        /// </summary>
        private UnityEngine.GameObject[] primaryObjects;

        /// <summary>
        /// The alternative lists
        /// </summary>
        private UnityEngine.GameObject[] secondaryObjects;

        /// <summary>
        /// The lists map
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, UnityEngine.GameObject> primaryMap = new System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, UnityEngine.GameObject>();

        /// <summary>
        /// The alternative lists map
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, UnityEngine.GameObject> secondaryMap =
           new System.Collections.Generic.Dictionary<Handlers.QuantifiedNode, UnityEngine.GameObject>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectPairSwitcher{T}" /> class.
        /// </summary>
        /// <param name="primaryObjects">The game objects lists.</param>
        /// <param name="secondaryObjects">The alternative game objects lists.</param>
        /// <param name="keys">The keys.</param>
        public ObjectPairSwitcher(System.Collections.Generic.IEnumerable<UnityEngine.GameObject> primaryObjects, System.Collections.Generic.IEnumerable<UnityEngine.GameObject> secondaryObjects, System.Collections.Generic.IEnumerable<T> keys)
        {
            this.primaryObjects = Algorithms.Enumerables.I<UnityEngine.GameObject>(primaryObjects);
            this.secondaryObjects = Algorithms.Enumerables.I<UnityEngine.GameObject>(secondaryObjects);

            T[] keyArray = Algorithms.Enumerables.I<T>(keys);

            System.Int32 count = Algorithms.Enumerables.B<T>(keys);
            // The loop runs over the primary objects, and keys are matched to objects by position.
            // For example, with five objects per array and three keys, indices 0 to 2 are mapped
            // and the objects at indices 3 and 4 are deactivated in both arrays.
            for (System.Int32 index = 0; index < this.primaryObjects.Length; index++) {
                if (index < count) {
                    primaryMap.Add(keyArray[index], this.primaryObjects[index]);
                    // The secondary array is read at the same index, so it must be at least as
                    // long as the primary array. A key repeated within the first count keys makes
                    // Dictionary.Add throw.
                    secondaryMap.Add(keyArray[index], this.secondaryObjects[index]);
                } else {
                    this.primaryObjects[index].gameObject.SetActive(false);
                    this.secondaryObjects[index].gameObject.SetActive(false);
                }
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Sets the selection.
        /// </summary>
        /// <param name="selection">The selected keys.</param>
        public void SetSelection(System.Collections.Generic.IEnumerable<Handlers.QuantifiedNode> selection) {
            UIPanel primaryPanel, secondaryPanel;

            // The indexers throw KeyNotFoundException for a selected key that is not in the maps.
            // Any such key stops the call before panels are refreshed.
            foreach (Handlers.QuantifiedNode key in selection) {
                Life.Unity.Utility.UnityUIHelper.SetActive(this.primaryMap[key], false);
                Life.Unity.Utility.UnityUIHelper.SetActive(this.secondaryMap[key], true);
            }

            // deactivate
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Handlers.QuantifiedNode, UnityEngine.GameObject>> unselected =
               Algorithms.Enumerables.H<System.Collections.Generic.KeyValuePair<Handlers.QuantifiedNode, UnityEngine.GameObject>>(this.primaryMap, x => !Algorithms.Enumerables.A<Handlers.QuantifiedNode>(selection, x.Key));
            // For each entry the filter yields, the swap is undone so that the primary object
            // shows and the secondary object hides.
            foreach (System.Collections.Generic.KeyValuePair<Handlers.QuantifiedNode, UnityEngine.GameObject> entry in unselected) {
                Life.Unity.Utility.UnityUIHelper.SetActive(this.primaryMap[entry.Key], true);
                Life.Unity.Utility.UnityUIHelper.SetActive(this.secondaryMap[entry.Key], false);
            }

            // update panels
            foreach (System.Collections.Generic.KeyValuePair<Handlers.QuantifiedNode, UnityEngine.GameObject> entry in this.primaryMap) {
                // Panels are refreshed for every mapped object, whether or not its state changed.
                // The cast to UnityEngine.Object uses Unity's equality, so a destroyed panel also
                // counts as null.
                primaryPanel = Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<UIWidget>(entry.Value, true).panel;
                if ((UnityEngine.Object)null != (UnityEngine.Object)primaryPanel)
                {
                    primaryPanel.Refresh();
                }
            }

            foreach (System.Collections.Generic.KeyValuePair<Handlers.QuantifiedNode, UnityEngine.GameObject> entry in this.secondaryMap) {
                secondaryPanel = Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<UIWidget>(entry.Value, true).panel;
                if ((UnityEngine.Object)null != (UnityEngine.Object)secondaryPanel)
                {
                    secondaryPanel.Refresh();
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing, unlike SetSelection.
        /// </summary>
        public UnityEngine.GameObject GetPrimary(Handlers.QuantifiedNode index)
        {
            if (this.primaryMap.ContainsKey(index))
                return this.primaryMap[index];

            return null;
        }

        public UnityEngine.GameObject GetSecondary(Handlers.QuantifiedNode index)
        {
            if (this.secondaryMap.ContainsKey(index))
                return this.secondaryMap[index];

            return null;
        }

        /// <summary>
        /// Froms the game object.
        /// </summary>
        /// <param name="gameObject">The game object.</param>
        /// <returns>Index.</returns>
        public T FindKey(UnityEngine.GameObject gameObject)
        {
            // The primary map is searched first, and the secondary map is searched only when no
            // key came back.
            Handlers.QuantifiedNode key =
                    Algorithms.Enumerables.C<System.Collections.Generic.KeyValuePair<Handlers.QuantifiedNode, UnityEngine.GameObject>>(this.primaryMap, x => x.Value == gameObject).Key;
            if ((Sessions.MessageBase)key == null) {
                key = Algorithms.Enumerables.C<System.Collections.Generic.KeyValuePair<Handlers.QuantifiedNode, UnityEngine.GameObject>>(this.secondaryMap, x => x.Value == gameObject).Key;
            }

            // The as cast yields null when the found key is not a T.
            return key as T;
        }
        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The GameObjects are not destroyed. After this, GetPrimary and GetSecondary return
            // null, and SetSelection throws for any key.
            this.primaryMap.Clear();
            this.secondaryMap.Clear();
            this.primaryObjects = null;
            this.secondaryObjects = null;

            System.GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members
        #endregion Methods
    }
}
