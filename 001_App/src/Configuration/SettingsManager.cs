/*
 * Keeps app settings as typed values backed by a set of IStringMatcher stores. The constructor
 * registers a fixed list of definitions and loads each one's raw value through every matcher's
 * Normalize. GetValue parses that raw value according to the definition's Status and falls back to
 * its Payload. SetValue and ApplyValue write through to every matcher, record the setting in
 * changedSettings and raise settingChanged. SetPendingValue queues values that Flush applies
 * later; after RequestFlush, Flush also calls PersistAll, which raises settingsLoaded. syncRoot
 * guards values and changedSettings, while pendingValues serves as the lock for the queue and the
 * persist flag.
 */
namespace Configuration
{
	using Algorithms;
	using Text2;
	using Life.Model;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public sealed class SettingsManager
	{
		private const string SettingsKeyPrefix = "_settings_";
		/// <summary>
		/// Combined through AddSettingChanged and RemoveSettingChanged; raised by ApplyValue after
		/// the lock is released.
		/// </summary>
		private SettingsManager.SettingChangedHandler settingChanged;
		/// <summary>
		/// Raised by PersistAll with the settings changed so far.
		/// </summary>
		private SettingsManager.SettingsLoadedHandler settingsLoaded;
		private readonly IList<IStringMatcher> matchers;
		/// <summary>
		/// Set by RequestFlush; makes the next Flush that has pending values also call PersistAll.
		/// </summary>
		private bool persistRequested;
		private readonly object syncRoot = new object();
		/// <summary>
		/// Each setting written by ApplyValue is added once; nothing in this class clears it, so it
		/// holds every setting changed since construction.
		/// </summary>
		private readonly List<Setting> changedSettings = new List<Setting>();
		/// <summary>
		/// Every lookup scans this list with FirstOrDefault, so a setting missing here makes
		/// GetValue return null and IsDefault return true.
		/// </summary>
		private readonly List<ContextInfo> definitions = new List<ContextInfo>(8);
		/// <summary>
		/// Values queued by SetPendingValue; the same object is also the lock for the queue and for
		/// persistRequested.
		/// </summary>
		private readonly SynchronizedDictionary<ContextInfo, object> pendingValues = new SynchronizedDictionary<ContextInfo, object>();
		/// <summary>
		/// Raw stored values per definition, parsed again on every GetValue call.
		/// </summary>
		private readonly SynchronizedDictionary<ContextInfo, object> values = new SynchronizedDictionary<ContextInfo, object>();

		public void AddSettingChanged(SettingsManager.SettingChangedHandler handler)
		{
			this.settingChanged += handler;
		}
		public void RemoveSettingChanged(SettingsManager.SettingChangedHandler handler)
		{
			this.settingChanged -= handler;
		}
		public void AddSettingsLoaded(SettingsManager.SettingsLoadedHandler handler)
		{
			this.settingsLoaded += handler;
		}
		public void RemoveSettingsLoaded(SettingsManager.SettingsLoadedHandler handler)
		{
			this.settingsLoaded -= handler;
		}
		public SettingsManager(params IStringMatcher[] settingIos)
		{
			this.matchers = settingIos;
			// Status picks the parser in GetValue: Failed for booleans, Done for floats, anything
			// else for strings. Payload is the fallback, so its type must match that parser.
			this.definitions.Add(new ContextInfo(Setting.AudioMusicToggle, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, true, null));
			this.definitions.Add(new ContextInfo(Setting.AudioMusicVolume, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Done, 1f, null));
			this.definitions.Add(new ContextInfo(Setting.AudioEffectsToggle, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, true, null));
			this.definitions.Add(new ContextInfo(Setting.AudioEffectsVolume, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Done, 1f, null));
			this.definitions.Add(new ContextInfo(Setting.Locale, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Pending, string.Empty, null));
			this.definitions.Add(new ContextInfo(Setting.AnimationToggle, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, true, null));
			this.definitions.Add(new ContextInfo(Setting.GeoCountryCode, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Pending, string.Empty, null));
			this.definitions.Add(new ContextInfo(Setting.InstallReferrer, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Pending, string.Empty, null));
			this.definitions.Add(new ContextInfo(Setting.AppleCloudToggle, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, false, null));
			this.definitions.Add(new ContextInfo(Setting.GoogleCloudToggle, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, false, null));
			this.definitions.Add(new ContextInfo(Setting.GoogleCloudIdentifier, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Pending, string.Empty, null));
			this.definitions.Add(new ContextInfo(Setting.SocialFacebookConnected, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, false, null));
			this.definitions.Add(new ContextInfo(Setting.SocialGooglePlusConnected, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, false, null));
			this.definitions.Add(new ContextInfo(Setting.DeviceTracked, ContextInfo.ContextKind.None, ContextInfo.ContextStatus.Failed, false, null));
			this.definitions.Add(new ContextInfo(Setting.ContactId, ContextInfo.ContextKind.Primary, ContextInfo.ContextStatus.Pending, string.Empty, null));
			this.definitions.Add(new ContextInfo(Setting.AccountId, ContextInfo.ContextKind.Primary, ContextInfo.ContextStatus.Pending, string.Empty, null));
			this.definitions.Add(new ContextInfo(Setting.HonkyTonkCode, ContextInfo.ContextKind.Primary, ContextInfo.ContextStatus.Pending, string.Empty, null));
			this.definitions.Add(new ContextInfo(Setting.ApplicationRated, ContextInfo.ContextKind.Primary, ContextInfo.ContextStatus.Failed, false, null));
			this.definitions.Add(new ContextInfo(Setting.MarketPlaceOffers, ContextInfo.ContextKind.Primary, ContextInfo.ContextStatus.Pending, string.Empty, Messages2.FV()));
			// Loads every definition from each matcher in turn; when several matchers are given,
			// the last one's Normalize result is the value that stays stored.
			foreach (IStringMatcher current in this.matchers)
			{
				foreach (ContextInfo current2 in this.definitions)
				{
					this.values.SetValue(current2, current.Normalize(this.GetKey(current2)));
				}
			}
		}
		public object GetValue(Setting setting)
		{
			// Example: for AudioMusicVolume (status Done, default 1f), a stored "0.5" gives 0.5f,
			// while a stored "abc" or null gives 1f.
			ContextInfo definition = this.definitions.FirstOrDefault(d => d.Config == setting);
			if (definition != null)
			{
				object value;
				lock (this.syncRoot)
				{
					value = this.values[definition];
				}
				// No definition registered in the constructor uses Running, so none of them
				// reaches the integer branch.
				switch (definition.Status)
				{
				case ContextInfo.ContextStatus.Failed:
					return this.ParseBoolean(value, (bool)definition.Payload);
				case ContextInfo.ContextStatus.Running:
					return this.ParseInt32(value, (int)definition.Payload);
				case ContextInfo.ContextStatus.Done:
					return this.ParseSingle(value, (float)definition.Payload);
				default:
					// For the string case, a missing value yields the default and anything else
					// yields its ToString.
					if (value == null)
					{
						return definition.Payload;
					}
					return value.ToString();
				}
			}
			return null;
		}
		public bool IsDefault(Setting setting)
		{
			ContextInfo definition = this.definitions.FirstOrDefault(d => d.Config == setting);
			// Equals compares boxed values, so a stored "1" for AudioMusicVolume parses to 1f and
			// counts as the default.
			return definition == null || definition.Payload.Equals(this.GetValue(setting));
		}
		/// <summary>
		/// Same check as the other overload, but it also returns the parsed value, or null for an
		/// unknown setting.
		/// </summary>
		public bool IsDefault(Setting setting, out object value)
		{
			ContextInfo definition = this.definitions.FirstOrDefault(d => d.Config == setting);
			value = null;
			if (definition != null)
			{
				value = this.GetValue(setting);
				return definition.Payload.Equals(value);
			}
			return true;
		}
		/// <summary>
		/// Compares against the parsed value, so the argument must have the parsed type: the string
		/// "1" for a float setting holding 1f reports a difference. Unknown settings always differ.
		/// </summary>
		public bool DiffersFrom(Setting setting, object value)
		{
			ContextInfo definition = this.definitions.FirstOrDefault(d => d.Config == setting);
			if (definition != null)
			{
				object current = this.GetValue(setting);
				return !object.Equals(current, value);
			}
			return true;
		}
		public void SetValue(Setting setting, object value)
		{
			// An unknown setting gives a null definition, which ApplyValue ignores.
			this.ApplyValue(this.definitions.FirstOrDefault(d => d.Config == setting), value);
		}
		public void ApplyValue(ContextInfo definition, object value)
		{
			if (definition != null)
			{
				string key = this.GetKey(definition);
				object previous = null;
				// Null restores the default instead of storing null.
				if (value == null)
				{
					value = definition.Payload;
				}
				lock (this.syncRoot)
				{
					// GetValue takes syncRoot again; C# locks are reentrant on the same thread, so
					// this nests without blocking.
					previous = this.GetValue(definition.Config);
					this.values[definition] = value;
					// Each matcher receives the key and the value's text; their results are not
					// used.
					foreach (IStringMatcher current in this.matchers)
					{
						current.Matches(key, value.ToString());
					}
					if (!this.changedSettings.Contains(definition.Config))
					{
						this.changedSettings.Add(definition.Config);
					}
				}
				// Fired after the lock is released; previous is the parsed value read before the
				// write.
				if (this.settingChanged != null)
				{
					this.settingChanged(definition.Config, previous);
				}
			}
		}
		public void RequestFlush()
		{
			lock (this.pendingValues)
			{
				this.persistRequested = true;
			}
		}
		public void SetPendingValue(Setting setting, object value)
		{
			ContextInfo definition = this.definitions.FirstOrDefault(d => d.Config == setting);
			if (definition != null)
			{
				lock (this.pendingValues)
				{
					// A later call for the same setting replaces the value queued earlier.
					this.pendingValues[definition] = value;
				}
			}
		}
		public bool Flush()
		{
			lock (this.pendingValues)
			{
				// With nothing pending, this returns false and leaves persistRequested set for a
				// later flush.
				if (this.pendingValues.Count == 0)
				{
					return false;
				}
				// Each ApplyValue raises settingChanged while pendingValues is still locked.
				foreach (KeyValuePair<ContextInfo, object> current in this.pendingValues)
				{
					this.ApplyValue(current.Key, current.Value);
				}
				if (this.persistRequested)
				{
					this.PersistAll();
				}
				// Cleared only after applying and persisting, so the whole batch runs under one
				// hold of the lock.
				this.pendingValues.Clear();
				this.persistRequested = false;
			}
			return true;
		}
		public void PersistAll()
		{
			lock (this.syncRoot)
			{
				// Does nothing until at least one setting has been applied.
				if (0 < this.changedSettings.Count)
				{
					foreach (IStringMatcher current in this.matchers)
					{
						// The return values are not used.
						current.IsEmpty();
					}
					if (this.settingsLoaded != null)
					{
						this.settingsLoaded(new ReadOnlyList2<Setting>(this.changedSettings));
					}
				}
			}
		}
		internal IEnumerable<Setting> GetPersistentSettings()
		{
			// Lazily evaluated; yields the five settings whose definitions have Kind Primary, from
			// ContactId through MarketPlaceOffers.
			return this.definitions
				.Where(d => d.Kind == ContextInfo.ContextKind.Primary)
				.Select(d => d.Config);
		}
		private string GetKey(ContextInfo definition)
		{
			// A definition's own Label wins; otherwise the key is formatted from Messages2 text
			// and the setting's integer value, the same key the constructor passed to Normalize.
			if (!string.IsNullOrEmpty(definition.Label))
			{
				return definition.Label;
			}
			return string.Format(Messages2.Fv(), Messages2.FW(), (int)definition.Config);
		}
		private bool ParseBoolean(object value, bool fallback)
		{
			if (value != null)
			{
				if (value is bool)
				{
					return (bool)value;
				}
				string text = value as string;
				if (text != null)
				{
					double num;
					// Numeric text is true only above zero: "2" gives true, while "0" and "-1"
					// give false.
					if (double.TryParse(text, out num))
					{
						return 0.0 < num;
					}
					// Four fixed words from Messages2 are also accepted, compared without regard
					// to case; any other text falls back.
					if (string.Compare(text, Messages2.Fw(), StringComparison.OrdinalIgnoreCase) == 0)
					{
						return true;
					}
					if (string.Compare(text, Messages2.FX(), StringComparison.OrdinalIgnoreCase) == 0)
					{
						return false;
					}
					if (string.Compare(text, Messages2.Df(), StringComparison.OrdinalIgnoreCase) == 0)
					{
						return true;
					}
					if (string.Compare(text, Messages2.DF(), StringComparison.OrdinalIgnoreCase) == 0)
					{
						return false;
					}
				}
			}
			return fallback;
		}
		private int ParseInt32(object value, int fallback)
		{
			if (value != null)
			{
				// Only strings are parsed; a boxed int is not recognized and yields the fallback.
				string text = value as string;
				if (text != null)
				{
					int result;
					if (int.TryParse(text, out result))
					{
						return result;
					}
				}
			}
			return fallback;
		}
		private float ParseSingle(object value, float fallback)
		{
			if (value != null)
			{
				// A boxed float is returned as is; a boxed double or int fails both checks and
				// falls back.
				if (value is float)
				{
					return (float)value;
				}
				string text = value as string;
				if (text != null)
				{
					float result;
					if (float.TryParse(text, out result))
					{
						return result;
					}
				}
			}
			return fallback;
		}

		/// <summary>
		/// Receives the changed setting and its parsed value before the change.
		/// </summary>
		public delegate void SettingChangedHandler(Setting setting, object previousValue);
		/// <summary>
		/// Receives changedSettings, wrapped as a ReadOnlyList2, when PersistAll runs.
		/// </summary>
		public delegate void SettingsLoadedHandler(ICollection<Setting> settings);
	}
}
