using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Algorithms;
using Sessions;
using Core;

namespace Handlers
{
	/// <summary>
	/// Base message container
	/// </summary>
	/// <typeparam name="TModel">The 1st type parameter.</typeparam>
	[System.Reflection.DefaultMember ("Item")]
	public abstract class EntityRegistry<TModel> : ItemWrapper<ReportOptions>, INamedCollection, IResourceInfo where TModel : RequirementNode
	{
		#region Fields

		/// <summary>
		/// The lock.
		/// </summary>
		protected readonly object registryLock = new object ();

		/// <summary>
		/// The models.
		/// </summary>
		private readonly EntityDictionary<TModel> models = new EntityDictionary<TModel> ();

		/// <summary>
		/// The sorted models.
		/// </summary>
		private System.Collections.Generic.IList<TModel> sortedModels;

		/// <summary>
		/// The category cache.
		/// </summary>
		private System.Collections.Generic.IDictionary<CacheKey, List<TModel>> categoryCache = new SynchronizedDictionary<CacheKey, List<TModel>> (2);

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Handlers.EntityRegistry`1"/> class.
		/// </summary>
		/// <param name="options">Owner.</param>
		/// <param name="id">Id.</param>
		protected EntityRegistry (ReportOptions options, uint id) : base (options, id)
		{
		}

		#endregion

		#region API

		/// <summary>
		/// Gets the values.
		/// </summary>
		/// <returns>The values.</returns>
		public new System.Collections.Generic.ICollection<TModel> GetItem ()
		{
			// The sorted list is built lazily and reused until SetHandle clears it. This method
			// hides the base GetItem, which returns the owner.
			lock (this.registryLock) {
				if (null == sortedModels) {
					sortedModels = models.GetSortedValues ();
				}
			}

			return sortedModels;
		}

		#endregion

		#region methods

		/// <summary>
		/// Sets the item.
		/// </summary>
		/// <param name="model">Model.</param>
		internal void SetHandle (TModel model)
		{
			// A model with tags is accepted only if they contain the owner's Items(); an untagged
			// model is always accepted.
			if (0 < model.Tags.Count && !model.Tags.Contains (base.GetItem ().Items ())) {
				return;
			}
			var key = new BlockId (model.Id);
			lock (this.registryLock) {
				/// copy by value
				if (models.ContainsKey (key)) {
					// The same id replaces the stored model, so the last write wins.
					models [key] = model;
				} else {
					models.Add (key, model);
				}

				/// assign for new queries
				sortedModels = null;

				// A fresh cache is made rather than clearing the old one. Lists already handed out
				// by FindByCategory are left as they are.
				categoryCache = new SynchronizedDictionary<CacheKey, List<TModel>> (2);
			}
		}

		/// <summary>
		/// Gets the first model.
		/// </summary>
		/// <returns>The first model.</returns>
		public TModel GetFirst ()
		{
			TModel first;
			lock (this.registryLock) {
				// Gives the lowest Score, or the default when empty. GetItem takes the same lock
				// again, which Monitor allows.
				first = this.GetItem ().FirstOrDefault ();
			}

			return first;
		}

		/// <summary>
		/// Gets the model by id.
		/// </summary>
		/// <value>The model.</value>
		public TModel Find (uint id)
		{
			TModel model;
			var key = new BlockId (id);
			lock (this.registryLock) {
				// An unknown id leaves model at its default, which is returned.
				models.TryGetValue (key, out model);
			}

			return model;
		}

		#endregion

		#region overrides

		/// <summary>
		/// Gets the size.
		/// </summary>
		/// <value>The size.</value>
		public override int GetSize ()
		{
			return models.Count;
		}

		/// <summary>
		/// Gets the models of a category.
		/// </summary>
		/// <returns>The models.</returns>
		/// <param name="category">Category.</param>
		public System.Collections.Generic.ICollection<TModel> FindByCategory (ShortcutKey category)
		{
			List<TModel> matches;
			lock (this.registryLock) {
				var key = new CacheKey (category);
				if (!categoryCache.TryGetValue (key, out matches)) {
					// Each category's list is built once from the sorted values, so it keeps Score
					// order. It is reused until the next SetHandle.
					matches = this.GetItem ().Where (m => m.Category == key).ToList ();
					categoryCache.Add (key, matches);
				}
			}

			return matches;
		}

		public override string ToString ()
		{
			var builder = new StringBuilder ();
			lock (this.registryLock) {
				// Lists ids in dictionary order, not sorted order.
				builder.AppendFormat (@"{0} of {1} models:", base.ToString (), this.models.Count);

				foreach (var pair in this.models) {
					builder.AppendFormat (@" {0}", pair.Value.Id);
				}
			}

			return builder.ToString ();
		}

		#endregion
	}
}
