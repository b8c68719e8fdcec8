/*
 * Loads and caches the atlases and fonts that the sprites and labels inside given GameObjects
 * refer to, then rewires those components to the cached copies. Work is queued as LoadBatch
 * objects and run one batch at a time, in this chain: LoadAtlases, OnAtlasesLoaded, LoadFonts,
 * OnFontsLoaded, LoadFontAtlases, OnFontAtlasesLoaded and CompleteBatch, which then starts the
 * next queued batch. Each load stage asks the AssetLoader only for keys missing from its
 * dictionary; when none are missing, it calls its own completion handler directly with an empty
 * dictionary. All cache keys are KeyPrefix plus a name, and every loaded asset object is parented
 * under one static container.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using App.Scenes;
using App.Views;
using Life.Unity.Utility;
using UnityEngine;

namespace Game2
{
	public sealed class AtlasFontCache
	{
		/// <summary>
		/// Set once by the private constructor from the first host passed to GetInstance.
		/// </summary>
		private readonly AssetLoader loader;

		/// <summary>
		/// Prepended to every atlas and font name before it is requested or looked up, so loaded
		/// dictionary keys must carry the same prefix.
		/// </summary>
		public readonly string KeyPrefix = Text2.Messages2.IS();

		/// <summary>
		/// Font atlas names are cut at the first separator to get the cached atlas name, so
		/// "Hud@2x" becomes "Hud". A name without the separator is used whole.
		/// </summary>
		private readonly char atlasSeparator = '@';

		/// <summary>
		/// Cached fonts by prefixed font name, filled in OnFontsLoaded; Dictionary.Add throws if
		/// the same key is loaded twice.
		/// </summary>
		private readonly Dictionary<string, UIFont> fonts = new Dictionary<string, UIFont>();

		/// <summary>
		/// Cached atlases by prefixed atlas name, filled in OnAtlasesLoaded and
		/// OnFontAtlasesLoaded.
		/// </summary>
		private readonly Dictionary<string, UIAtlas> atlases = new Dictionary<string, UIAtlas>();

		private readonly Dictionary<string, UIFont> otherFonts = new Dictionary<string, UIFont>();

		/// <summary>
		/// FIFO queue of batches; only the batch at index 0 is being loaded, and it stays in the
		/// list until CompleteBatch removes it.
		/// </summary>
		private readonly List<LoadBatch> pendingBatches = new List<LoadBatch>();

		private static AtlasFontCache instance;

		/// <summary>
		/// Shared parent for every loaded atlas and font object, created when the class is first
		/// used.
		/// </summary>
		private static readonly GameObject container = new GameObject(Text2.Messages2.Jt());

		/// <summary>
		/// These static delegates are built on first use inside the load stages and then reused
		/// across all batches.
		/// </summary>
		private static Func<UISprite, string> spriteAtlasNameSelector;

		private static Func<NamedItem<string, UISprite>, string> spriteGroupKeySelector;

		private static Func<UILabel, bool> bitmapLabelFilter;

		private static Func<UILabel, string> labelAtlasNameSelector;

		private static Func<NamedItem<string, UILabel>, string> labelGroupKeySelector;

		private static Func<UILabel, bool> fontLabelFilter;

		private static Func<UILabel, string> fontNameSelector;

		private static Func<NamedItem<string, UILabel>, string> fontGroupKeySelector;

		private static Func<UILabel, bool> assignLabelFilter;

		private static Func<KeyValuePair<string, UIFont>, bool> bitmapFontFilter;

		private static Func<KeyValuePair<string, UIFont>, string> fontAtlasNameSelector;

		private AtlasFontCache(AssetLoader host)
		{
			this.loader = host;
		}

		/// <summary>
		/// Wraps one object in an array so single and multi-object requests share the same batch
		/// path.
		/// </summary>
		public LoadBatch EnqueueObject(GameObject item, BatchCallback callback, object[] args = null)
		{
			return this.EnqueueObjects(new GameObject[] { item }, callback, args);
		}

		public LoadBatch EnqueueObjects(GameObject[] objects, BatchCallback callback, object[] args = null)
		{
			LoadBatch batch = new LoadBatch(objects, callback, args);
			this.pendingBatches.Add(batch);
			// Loading starts here only when the queue was empty; otherwise CompleteBatch of the
			// earlier batch starts this one later.
			if (this.pendingBatches.Count == 1)
			{
				this.LoadAtlases(batch);
			}
			return batch;
		}

		/// <summary>
		/// Only the first call's host is kept; later calls return the same instance and ignore
		/// their argument.
		/// </summary>
		public static AtlasFontCache GetInstance(AssetLoader host)
		{
			if (AtlasFontCache.instance == null)
			{
				AtlasFontCache.instance = new AtlasFontCache(host);
			}
			return AtlasFontCache.instance;
		}

		/// <summary>
		/// First stage: gathers atlas names from each sprite's UISpriteDescription and from the
		/// UIFontDescription of each label's bitmap font. Label font atlases are loaded here so
		/// OnFontsLoaded can assign them to non-dynamic fonts.
		/// </summary>
		private void LoadAtlases(LoadBatch batch)
		{
			IEnumerable<UISprite> sprites = batch.GetSprites();
			if (AtlasFontCache.spriteAtlasNameSelector == null)
			{
				AtlasFontCache.spriteAtlasNameSelector = new Func<UISprite, string>(AtlasFontCache.GetSpriteAtlasName);
			}
			IEnumerable<NamedItem<string, UISprite>> spriteGroups = Enumerables.A<UISprite, string>(sprites, AtlasFontCache.spriteAtlasNameSelector);
			if (AtlasFontCache.spriteGroupKeySelector == null)
			{
				AtlasFontCache.spriteGroupKeySelector = new Func<NamedItem<string, UISprite>, string>(AtlasFontCache.GetSpriteGroupKey);
			}
			IEnumerable<string> spriteAtlasNames = Enumerables.c<NamedItem<string, UISprite>, string>(spriteGroups, AtlasFontCache.spriteGroupKeySelector);
			IEnumerable<UILabel> labels = batch.GetLabels();
			if (AtlasFontCache.bitmapLabelFilter == null)
			{
				AtlasFontCache.bitmapLabelFilter = new Func<UILabel, bool>(AtlasFontCache.HasBitmapFont);
			}
			IEnumerable<UILabel> bitmapLabels = Enumerables.H<UILabel>(labels, AtlasFontCache.bitmapLabelFilter);
			if (AtlasFontCache.labelAtlasNameSelector == null)
			{
				AtlasFontCache.labelAtlasNameSelector = new Func<UILabel, string>(AtlasFontCache.GetFontAtlasName);
			}
			IEnumerable<NamedItem<string, UILabel>> labelGroups = Enumerables.A<UILabel, string>(bitmapLabels, AtlasFontCache.labelAtlasNameSelector);
			if (AtlasFontCache.labelGroupKeySelector == null)
			{
				AtlasFontCache.labelGroupKeySelector = new Func<NamedItem<string, UILabel>, string>(AtlasFontCache.GetLabelGroupKey);
			}
			IEnumerable<string> labelAtlasNames = Enumerables.c<NamedItem<string, UILabel>, string>(labelGroups, AtlasFontCache.labelGroupKeySelector);
			// Sprite atlas names and label font atlas names are merged into one key array before
			// prefixing.
			string[] keys = Enumerables.I<string>(Enumerables.c<string>(spriteAtlasNames, labelAtlasNames));
			for (int index = keys.Length - 1; index >= 0; index--)
			{
				keys[index] = this.KeyPrefix + keys[index];
			}
			IEnumerable<string> missing = Enumerables.H<string>(keys, new Func<string, bool>(this.IsAtlasMissing));
			if (Enumerables.A<string>(missing))
			{
				// The batch rides along in the args array so the callback knows which batch to
				// continue.
				this.loader.LoadAssets<GameObject>(Enumerables.I<string>(missing), new Callback<GameObject>(this.OnAtlasesLoaded), new object[]
				{
					batch
				}, true);
				return;
			}
			this.OnAtlasesLoaded(new Dictionary<string, GameObject>(), new object[]
			{
				batch
			});
		}

		/// <summary>
		/// Caches each loaded atlas, then points every sprite at its cached atlas and sprite name
		/// from its UISpriteDescription. The indexer throws KeyNotFoundException if a sprite names
		/// an atlas that is not cached.
		/// </summary>
		private void OnAtlasesLoaded(Dictionary<string, GameObject> loaded, object[] args)
		{
			LoadBatch batch = args[0] as LoadBatch;
			foreach (KeyValuePair<string, GameObject> entry in loaded)
			{
				entry.Value.transform.parent = AtlasFontCache.container.transform;
				this.atlases.Add(entry.Key, UnityGameObjectHelper.FindComponent<UIAtlas>(entry.Value, true));
			}
			foreach (UISprite sprite in batch.GetSprites())
			{
				UISpriteDescription description = UnityComponentHelper.FindComponent<UISpriteDescription>(sprite, true);
				sprite.atlas = this.atlases[this.KeyPrefix + description.AtlasName];
				sprite.spriteName = description.SpriteName;
				// The description component is removed once its data has been applied to the
				// sprite.
				UnityEngine.Object.Destroy(description);
			}
			this.LoadFonts(batch);
		}

		/// <summary>
		/// Second stage: keys are the names of the bitmap fonts that labels reference, prefixed,
		/// and only uncached ones are requested.
		/// </summary>
		private void LoadFonts(LoadBatch batch)
		{
			IEnumerable<UILabel> labels = batch.GetLabels();
			if (AtlasFontCache.fontLabelFilter == null)
			{
				AtlasFontCache.fontLabelFilter = new Func<UILabel, bool>(AtlasFontCache.HasFontToLoad);
			}
			IEnumerable<UILabel> bitmapLabels = Enumerables.H<UILabel>(labels, AtlasFontCache.fontLabelFilter);
			if (AtlasFontCache.fontNameSelector == null)
			{
				AtlasFontCache.fontNameSelector = new Func<UILabel, string>(AtlasFontCache.GetFontName);
			}
			IEnumerable<NamedItem<string, UILabel>> fontGroups = Enumerables.A<UILabel, string>(bitmapLabels, AtlasFontCache.fontNameSelector);
			if (AtlasFontCache.fontGroupKeySelector == null)
			{
				AtlasFontCache.fontGroupKeySelector = new Func<NamedItem<string, UILabel>, string>(AtlasFontCache.GetFontGroupKey);
			}
			string[] keys = Enumerables.I<string>(Enumerables.c<NamedItem<string, UILabel>, string>(fontGroups, AtlasFontCache.fontGroupKeySelector));
			for (int index = keys.Length - 1; index >= 0; index--)
			{
				keys[index] = this.KeyPrefix + keys[index];
			}
			IEnumerable<string> missing = Enumerables.H<string>(keys, new Func<string, bool>(this.IsFontMissing));
			if (0 < Enumerables.B<string>(missing))
			{
				this.loader.LoadAssets<GameObject>(Enumerables.I<string>(missing), new Callback<GameObject>(this.OnFontsLoaded), new object[]
				{
					batch
				}, true);
				return;
			}
			this.OnFontsLoaded(new Dictionary<string, GameObject>(), new object[]
			{
				batch
			});
		}

		/// <summary>
		/// Caches each loaded font; non-dynamic fonts take their atlas and sprite from their
		/// UIFontDescription, and that atlas must already be cached by the first stage.
		/// </summary>
		private void OnFontsLoaded(Dictionary<string, GameObject> loaded, object[] args)
		{
			LoadBatch batch = args[0] as LoadBatch;
			foreach (KeyValuePair<string, GameObject> entry in loaded)
			{
				UIFont font = UnityGameObjectHelper.FindComponent<UIFont>(entry.Value, true);
				entry.Value.transform.parent = AtlasFontCache.container.transform;
				this.fonts.Add(entry.Key, font);
				if (!font.isDynamic)
				{
					UIFontDescription description = UnityComponentHelper.FindComponent<UIFontDescription>(font, true);
					font.atlas = this.atlases[this.KeyPrefix + description.AtlasName];
					font.spriteName = description.SpriteName;
				}
			}
			IEnumerable<UILabel> labels = batch.GetLabels();
			if (AtlasFontCache.assignLabelFilter == null)
			{
				AtlasFontCache.assignLabelFilter = new Func<UILabel, bool>(AtlasFontCache.HasFontToAssign);
			}
			// Swaps each label's font reference for the cached font of the same name, e.g. a label
			// font named Hud is replaced by fonts[KeyPrefix + "Hud"].
			foreach (UILabel label in Enumerables.H<UILabel>(labels, AtlasFontCache.assignLabelFilter))
			{
				label.bitmapFont = this.fonts[this.KeyPrefix + label.bitmapFont.name];
			}
			this.LoadFontAtlases(batch);
		}

		/// <summary>
		/// Third stage: scans every cached non-dynamic font, not only this batch's fonts, takes the
		/// base name of its current atlas, and requests atlases missing under KeyPrefix plus that
		/// base name.
		/// </summary>
		private void LoadFontAtlases(LoadBatch batch)
		{
			List<string> list = new List<string>();
			Dictionary<string, UIFont> loadedFonts = this.fonts;
			if (AtlasFontCache.bitmapFontFilter == null)
			{
				AtlasFontCache.bitmapFontFilter = new Func<KeyValuePair<string, UIFont>, bool>(AtlasFontCache.IsBitmapFont);
			}
			IEnumerable<KeyValuePair<string, UIFont>> bitmapFonts = Enumerables.H<KeyValuePair<string, UIFont>>(loadedFonts, AtlasFontCache.bitmapFontFilter);
			if (AtlasFontCache.fontAtlasNameSelector == null)
			{
				AtlasFontCache.fontAtlasNameSelector = new Func<KeyValuePair<string, UIFont>, string>(AtlasFontCache.GetFontAtlasFullName);
			}
			IEnumerable<NamedItem<string, KeyValuePair<string, UIFont>>> atlasGroups = Enumerables.A<KeyValuePair<string, UIFont>, string>(bitmapFonts, AtlasFontCache.fontAtlasNameSelector);
			IEnumerable<string> atlasNames = Enumerables.c<NamedItem<string, KeyValuePair<string, UIFont>>, string>(atlasGroups, new Func<NamedItem<string, KeyValuePair<string, UIFont>>, string>(this.GetAtlasBaseName));
			foreach (string atlasName in atlasNames)
			{
				if (!this.atlases.ContainsKey(this.KeyPrefix + atlasName))
				{
					list.Add(this.KeyPrefix + atlasName);
				}
			}
			IEnumerable<string> missing = Enumerables.H<string>(list, new Func<string, bool>(this.IsFontAtlasMissing));
			if (0 < Enumerables.B<string>(missing))
			{
				this.loader.LoadAssets<GameObject>(Enumerables.I<string>(missing), new Callback<GameObject>(this.OnFontAtlasesLoaded), new object[]
				{
					batch
				}, true);
				return;
			}
			this.OnFontAtlasesLoaded(new Dictionary<string, GameObject>(), new object[]
			{
				batch
			});
		}

		/// <summary>
		/// Every loaded object is parented under the container, but only a key not yet cached is
		/// added. Each addition re-points every cached non-dynamic font to the atlas keyed by its
		/// current atlas's base name, which throws if that atlas is not cached.
		/// </summary>
		private void OnFontAtlasesLoaded(Dictionary<string, GameObject> loaded, object[] args)
		{
			LoadBatch batch = args[0] as LoadBatch;
			foreach (KeyValuePair<string, GameObject> entry in loaded)
			{
				entry.Value.transform.parent = AtlasFontCache.container.transform;
				if (!this.atlases.ContainsKey(entry.Key))
				{
					this.atlases.Add(entry.Key, UnityGameObjectHelper.FindComponent<UIAtlas>(entry.Value, true));
					foreach (KeyValuePair<string, UIFont> font in this.fonts)
					{
						if (font.Value.isDynamic)
						{
							continue;
						}
						font.Value.atlas = this.atlases[this.KeyPrefix + this.CutAtSeparator(font.Value.atlas.name)];
					}
				}
			}
			this.CompleteBatch(batch);
		}

		/// <summary>
		/// Last stage: applies pixel-perfect sizing, runs the batch callback, dequeues the batch,
		/// then starts the next one.
		/// </summary>
		private void CompleteBatch(LoadBatch batch)
		{
			foreach (GameObject item in batch.GetObjects())
			{
				UnityUIHelper.MakePixelPerfect(item.transform);
			}
			// Complete runs before the batch is removed, so a batch enqueued from inside the
			// callback sees a count of two, does not start itself, and is picked up by the check
			// below instead.
			batch.Complete();
			this.pendingBatches.Remove(batch);
			if (this.pendingBatches.Count > 0)
			{
				this.LoadAtlases(this.pendingBatches[0]);
			}
		}

		private static string GetSpriteAtlasName(UISprite sprite)
		{
			return UnityComponentHelper.FindComponent<UISpriteDescription>(sprite, true).AtlasName;
		}

		private static string GetSpriteGroupKey(NamedItem<string, UISprite> group)
		{
			return group.A();
		}

		/// <summary>
		/// This filter and HasFontToLoad and HasFontToAssign share the same test, a non-null bitmap
		/// font.
		/// </summary>
		private static bool HasBitmapFont(UILabel label)
		{
			return null != label.bitmapFont;
		}

		private static string GetFontAtlasName(UILabel label)
		{
			return UnityComponentHelper.FindComponent<UIFontDescription>(label.bitmapFont, true).AtlasName;
		}

		private static string GetLabelGroupKey(NamedItem<string, UILabel> group)
		{
			return group.A();
		}

		private bool IsAtlasMissing(string key)
		{
			return !this.atlases.ContainsKey(key);
		}

		private static bool HasFontToLoad(UILabel label)
		{
			return null != label.bitmapFont;
		}

		private static string GetFontName(UILabel label)
		{
			return label.bitmapFont.name;
		}

		private static string GetFontGroupKey(NamedItem<string, UILabel> group)
		{
			return group.A();
		}

		private bool IsFontMissing(string key)
		{
			return !this.fonts.ContainsKey(key);
		}

		private static bool HasFontToAssign(UILabel label)
		{
			return null != label.bitmapFont;
		}

		private static bool IsBitmapFont(KeyValuePair<string, UIFont> entry)
		{
			return !entry.Value.isDynamic;
		}

		private static string GetFontAtlasFullName(KeyValuePair<string, UIFont> entry)
		{
			return entry.Value.atlas.name;
		}

		/// <summary>
		/// Cuts the group's name at the separator, so fonts on "Hud@2x" and "Hud" resolve to the
		/// same cached atlas.
		/// </summary>
		private string GetAtlasBaseName(NamedItem<string, KeyValuePair<string, UIFont>> group)
		{
			return this.CutAtSeparator(group.A());
		}

		/// <summary>
		/// Only the first separator counts: "Ui@a@b" gives "Ui", and a name without one is returned
		/// unchanged.
		/// </summary>
		private string CutAtSeparator(string name)
		{
			int index = name.IndexOf(this.atlasSeparator);
			return index < 0 ? name : name.Substring(0, index);
		}

		private bool IsFontAtlasMissing(string key)
		{
			return !this.atlases.ContainsKey(key);
		}

		/// <summary>
		/// Holds the target objects, the completion callback with its args, and the sprites and
		/// labels found under the objects when the batch is built.
		/// </summary>
		public class LoadBatch : IPoolable
		{
			private GameObject[] objects;

			private BatchCallback callback;

			private object[] args;

			private IEnumerable<UISprite> sprites;

			private IEnumerable<UILabel> labels;

			private bool active;

			private bool locked;

			public GameObject[] GetObjects()
			{
				return this.objects;
			}

			private void SetObjects(GameObject[] value)
			{
				this.objects = value;
			}

			private BatchCallback GetCallback()
			{
				return this.callback;
			}

			private void SetCallback(BatchCallback value)
			{
				this.callback = value;
			}

			private object[] GetArgs()
			{
				return this.args;
			}

			private void SetArgs(object[] value)
			{
				this.args = value;
			}

			public IEnumerable<UISprite> GetSprites()
			{
				return this.sprites;
			}

			private void SetSprites(IEnumerable<UISprite> value)
			{
				this.sprites = value;
			}

			public IEnumerable<UILabel> GetLabels()
			{
				return this.labels;
			}

			private void SetLabels(IEnumerable<UILabel> value)
			{
				this.labels = value;
			}

			public bool IsActive()
			{
				return this.active;
			}

			private void SetActive(bool value)
			{
				this.active = value;
			}

			public bool IsLocked()
			{
				return this.locked;
			}

			private void SetLocked(bool value)
			{
				this.locked = value;
			}

			/// <summary>
			/// One object is searched directly; several are searched one by one into shared lists.
			/// An empty array yields empty lists.
			/// </summary>
			public LoadBatch(GameObject[] objects, BatchCallback callback, object[] args)
			{
				this.SetObjects(objects);
				this.SetCallback(callback);
				this.SetArgs(args);
				if (1 == objects.Length)
				{
					this.SetSprites(UnityGameObjectHelper.FindComponentsRecursively<UISprite>(this.GetObjects()[0], true));
					this.SetLabels(UnityGameObjectHelper.FindComponentsRecursively<UILabel>(this.GetObjects()[0], true));
				}
				else
				{
					List<UISprite> spriteList = new List<UISprite>();
					List<UILabel> labelList = new List<UILabel>();
					for (int i = 0; i < objects.Length; i++)
					{
						GameObject item = objects[i];
						spriteList.AddRange(UnityGameObjectHelper.FindComponentsRecursively<UISprite>(item, true));
						labelList.AddRange(UnityGameObjectHelper.FindComponentsRecursively<UILabel>(item, true));
					}
					this.SetSprites(spriteList);
					this.SetLabels(labelList);
				}
				this.SetActive(true);
				this.SetLocked(false);
			}

			/// <summary>
			/// Marks the batch inactive, then invokes the callback, if any, with the original
			/// objects and args.
			/// </summary>
			public void Complete()
			{
				this.SetActive(false);
				if (this.GetCallback() != null)
				{
					this.GetCallback().Invoke(this.GetObjects(), this.GetArgs());
				}
			}

			/// <summary>
			/// Marks the batch inactive and locked.
			/// </summary>
			public void Release()
			{
				this.SetActive(false);
				this.SetLocked(true);
			}
		}

		public delegate void ItemCallback(GameObject item, params object[] args);

		public delegate void BatchCallback(GameObject[] objects, params object[] args);
	}
}
