namespace Archive
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Algorithms;
	using App.Core;

	/// <summary>
	/// One stored file paired with the storage it came from. Entries sort newest version first.
	/// </summary>
	public	sealed
		class
		SyncEntry
		:
		IComparable
		{
		private
		readonly
		ISyncFile
		file;
		private
		IStorage
		handler;

	internal
	IStorage
	GetHandler()
	=>
		handler;

			private
			void
			SetHandler(
				IStorage
		value
			)
			=>
				handler =
				value;

		internal
		SettingRecord
		GetMetadata()
		=>
			file.Metadata;

		internal
			IList<
			MetadataTag>
			GetTags()
			=>
				file.Tags;

		internal
			SerializationFormat
			GetStorageKind()
			=>
				file
				.Metadata
				.Format;

		/// <summary>
		/// Rewinds on every call so each reader starts at byte 0. All callers share the same stream
		/// and its position.
		/// </summary>
		internal
			Stream
			OpenStream()
			{
				file
				.Content
				.Position =
					0L;
				
				return
					file
					.Content;
			}
		
		/// <summary>
		/// An entry counts as unsaved when its id is 0 or its hash is null or empty.
		/// </summary>
		internal
			bool
			IsUnsaved()
			=>
				0L ==
				file.Metadata.Id ||
				string.IsNullOrEmpty(
					file.Metadata.Hash);
		
		internal
			bool
			MatchesPath()
			=>
				Checksum.A(
					file.Path,
					file.Metadata.Hash);
		
		internal
			SyncEntry(
				IStorage
					handler,
				ISyncFile
					keyHolder)
		{
			SetHandler(
				handler);
			file =
				keyHolder;
		}
		
		public
			override
			string
			ToString()
			=>
				string.Format(
					Text2.Messages2.
					FH(),
					GetHandler(),
					file.Index,
					GetMetadata());
		
		public
			int
			CompareTo(
				object
				o)
		{
			SyncEntry
				p =
					o as
					SyncEntry;
					
			// Negating reverses the order. For versions 3 and 5, 3.CompareTo(5) is -1 and becomes
			// 1, so 5 sorts first. A non-entry compares equal.
			return
				p !=
					null
						? file.Metadata.Version.CompareTo(
							p.
							file.
							Metadata.
							Version)
							* -1
						: 0;
		}
	}
	/// <summary>
	/// Newest entry at the head, oldest at the tail. Capacity comes from settings.MaxRetries.
	/// </summary>
	[Serializable]
	internal
	sealed
	class
	EntryHistory
	:
	LinkedList<
		SyncEntry>
	{
		private
		readonly
		int
		formatVersion;

		private
		int
		capacity;

		/// <summary>
		/// Starts at 1 and is raised before use, so the first Record gets id 2.
		/// </summary>
		private
		long
		lastId =
			1L;

		public
			int
			Capacity
		{
			get
			=>
				capacity;
			set
			=>
				capacity =
				value;
		}

		public
			EntryHistory(
				ArchiveOptions
					settings)
		{
			Capacity =
				(
					int
				)
				settings
				.MaxRetries;
				
			formatVersion =
				settings.FormatVersion;
		}

		/// <summary>
		/// Only wraps the downloaded files and hands them to the callback. The history changes only
		/// when they go through ReplaceAll.
		/// </summary>
		public
			void
			ListenTo(
				IStorage
					handler,
				Action<
					ICollection<
						SyncEntry>>
					asyncResult)
		{
			handler.Download(
				__ =>
				{
					List<
							SyncEntry>
						blocks =
							new List<
								SyncEntry>();
					
					foreach(ISyncFile keyHolder in
						__)
					{
						SyncEntry
							block =
								new SyncEntry(
									handler,
									keyHolder);
									
						blocks.Add(
							block);
					}

					asyncResult(
						blocks);
				});
		}
		
		public
			void
			ReplaceAll(
				ICollection<SyncEntry>
					blocks)
		{
			// An empty batch leaves the history as it is instead of clearing it.
			if(0 <
				blocks.Count)
			{
				// newBlocks is built from both the incoming blocks and this history, so it must be
				// made before Clear() runs.
				List<SyncEntry>
					newBlocks =
						Enumerables.i<SyncEntry>(
							Enumerables.a<SyncEntry, long>(
								Enumerables.a<SyncEntry, long>(
									Enumerables.C<SyncEntry, long>(
										Enumerables.A<SyncEntry>(
											blocks,
											this),
										__ =>
											__
											.GetMetadata().Version),
									__ =>
										__
										.GetMetadata().Key),
								__ =>
									__
									.GetMetadata().Id));
				
				Clear();
				foreach(SyncEntry block in
					newBlocks)
				{
					// Never lowered, so later Record calls do not reuse an id already present.
					lastId =
						Math.Max(
							lastId,
							block
							.GetMetadata()
							.Id);
					
					AddLast(
						block);
				}
			}
		}
		
		internal
			void
			Record(
				Stream
					content,
				SerializationFormat
					format,
				long
					version,
				string
					label,
				IList<MetadataTag>
					tags,
				params IStorage[]
					handlers)
		{
			lastId++;
			SettingRecord
				block =
					new SettingRecord
				{
					Id =
						lastId,
					Format =
						format,
					Version =
						version,
					Key =
						DateTime.
						UtcNow.
						Ticks,
					Size =
						formatVersion,
					Label =
						label
				};
			
			// The same stream goes to every handler. The history changes only in OnStored, once a
			// handler reports success.
			foreach(IStorage handler in
				handlers)
				handler.Upload(
					content,
					block,
					tags,
					OnStored);
		}

		private void OnStored(
			bool
				succeeded,
			IStorage
				handler,
			ISyncFile
				keyHolder)
		{
			// A failed upload or a null file is ignored.
			if(succeeded &&
				keyHolder !=
				null)
			{
				SyncEntry
					block =
						new SyncEntry(
							handler,
							keyHolder);
							
				AddFirst(
					block);
				
				// Removes only one entry, so a full history stays at Capacity. With Capacity 3 and
				// 3 entries, the new one goes to the head and the oldest is dropped.
				if(Count >
					Capacity)
					RemoveLast();
			}
		}
		
		/// <summary>
		/// Works over a copy, so the live list can be changed during the loop. Each entry is
		/// removed once the caller moves past it. For A, B, C, all three are yielded, A and B are
		/// removed and C stays. Stopping early leaves the rest.
		/// </summary>
		public IEnumerator<SyncEntry> Iterate() {
				IList<SyncEntry>
					snapshot =
						Enumerables.i<SyncEntry>(
							this);

				SyncEntry
				previous = null;
				
				foreach(SyncEntry next in snapshot)
				{
					if(previous != null)
						Remove(
							previous);
						
					previous =
						next;
					
					yield
						return
							next;
				}
				
		}

		/// <summary>
		/// Removes every entry that matches and returns how many went.
		/// </summary>
		public int RemoveWhere(Predicate<SyncEntry> match)
		{
			int removed = 0;
			foreach(SyncEntry entry in Enumerables.i<SyncEntry>(this))
			{
				if(match(entry) && Remove(entry))
					removed++;
			}
			return removed;
		}
	}
}
