/*
 * Spreads uploads and downloads over every registered IAccountService and gives each one a
 * ProviderState that holds the last file sent to it or read from it. Download asks each connected
 * provider to Store under one fixed key and answers each disconnected one at once with an empty
 * list, so the callback can run once per provider. Download replies come back through each
 * provider's Failed event, which decodes the archive into that provider's state, while upload
 * results come back through Changed. Upload builds the archive once and merges it into every
 * provider that is switched on and connected, with PickNewer settling conflicts.
 */
namespace Sessions
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Algorithms;

	using App.Core;

	using Core;

	using Archive;

	public	sealed
		class
		CloudSyncManager
		:
		StorageProvider
	{
		private ArchiveOptions
			settings;

		/// <summary>
		/// This one key is used for every Store and Merge call this manager makes.
		/// </summary>
		private readonly
		string
		key =
		Text2.Messages2.qW();

		private readonly IDictionary
			<IAccountService,
				ProviderState
			>
			providers =
				new Dictionary
					<IAccountService,
						ProviderState
					>();

		public
			CloudSyncManager(
				params IAccountService[]
					cloudStorageImplementors)
		{
			foreach(IAccountService cloudStorageImplementor
				in
				Enumerables.H<IAccountService>(
				cloudStorageImplementors,
				__ =>
					__ !=
					null))
			{
				AddProvider(
					cloudStorageImplementor);
			}
		}

		public
			void
		AddProvider(
			IAccountService
				cloudStorageImplementor)
		{
			// The index equals the number of providers registered before this one, so the first
			// gets 0 and the second 1. Adding the same provider twice makes Dictionary.Add throw
			// before any handler is attached.
			int
				areaHistoryKey =
					providers.Count;

			providers
				.Add(
					cloudStorageImplementor,
					new ProviderState(
						areaHistoryKey++));
						
			cloudStorageImplementor.
				Changed +=
					OnStatusChanged;
					
			cloudStorageImplementor.
				Failed +=
					OnDataReceived;
		}

		/// <summary>
		/// Detaches both handlers from every provider when the manager is finalized.
		/// </summary>
		~CloudSyncManager()
		{
			foreach(KeyValuePair<
					IAccountService,
					ProviderState
					>
						kvp
						in
						providers)
			{
				kvp
					.Key
					.Changed -=
						OnStatusChanged;
					
				kvp.
					Key.
					Failed -=
						OnDataReceived;
			}
		}

		public
			override void
		Configure(ArchiveOptions
			settings)
		{
			this.settings =
				settings;
		}

		public
			override void
		Download(
			Action<
					IEnumerable<
							ISyncFile>>
				asyncResult)
		{
			foreach(KeyValuePair<
					IAccountService,
					ProviderState
					>
						kvp
						in
						providers)
			{
				IAccountService
					cloudStorageImplementor =
						kvp.
						Key;
						
				if(
					cloudStorageImplementor.
						IsConnected())
				{
					cloudStorageImplementor.
						Store(
							key,
							new
							DownloadState
							{
								Callback =
									asyncResult,
								Storage =
									cloudStorageImplementor,
							});
				}
				else
					if(asyncResult !=
						null)
					{
						asyncResult
							(
								new List<
										ISyncFile>(
										0));
					}
			}
		}

		private void OnDataReceived(
			object
				sender,
			EventArgs
			args)
		{
			DataReceivedEventArgs
				e =
					args
					as DataReceivedEventArgs;
			
			DownloadState
				cloudStorageArgs =
					e
					.Result as DownloadState;
					
			// The DownloadState carries the provider, which is the key for finding the state slot
			// filled below.
			ProviderState
				keyHolder
					=
						providers [
					cloudStorageArgs.
						Storage];
			
			if(false ==
				e
				.Success)
			{
				if(cloudStorageArgs.
					Callback !=
					null)
				{
					cloudStorageArgs
						.
						Callback(
							new List<
									ISyncFile>(
									0));
				}

				return;
			}
			
			using(MemoryStream source =
				new
					MemoryStream(
					e.Buffer))
			{
				ArchiveCodec
					.ArchiveItem
					previousFileHolder =
						Enumerables.c<ArchiveCodec.ArchiveItem>(
							ArchiveCodec.
							ReadArchive(
								settings,
								source));
				
				// Writes the decoded item into the provider's state and then passes that same
				// object as the only result; later downloads and uploads for this provider reuse
				// it.
				keyHolder.Metadata =
					previousFileHolder.
						Metadata;
						
				keyHolder.Path =
					previousFileHolder.
						Checksum;
						
				keyHolder.Content =
					previousFileHolder.
						Content;
						
				keyHolder.Tags =
					previousFileHolder.
						Tags;
			}
							
			if(
				cloudStorageArgs
				.Callback !=
				null)
			{
				cloudStorageArgs.
					Callback(
						new List<
								ISyncFile>(
								1)
						{
							keyHolder
						});
			}
		}

		public
			override void
			Upload(
				Stream
					source,
				SettingRecord
					newFileHolder,
				IList<MetadataTag>
					oldFileBlocks,
				Action<
					bool,
					IStorage,
					ISyncFile>
					asyncResult)
		{
			// The archive and its byte copy are made once and shared by all providers. A provider
			// that is off or disconnected gets nothing, and its callback never runs.
			Stream
				stream =
					ArchiveCodec.
					CreateArchive(
						settings,
						newFileHolder,
						oldFileBlocks,
						true,
						source);
				
			byte[]
				toSend =
					StreamExtensions
					.ToByteArray(
						stream);
			
			foreach(KeyValuePair
				<IAccountService,
					ProviderState>
					kvp
				in
					providers)
			{
				ProviderState
					keyHolder =
						kvp.
						Value;
					
				IAccountService
					dataServices
						=
							kvp.
							Key;
					
				if(
					dataServices.
						IsSwitchedOn()
						&&
						dataServices
						.
						IsConnected())
				{
					// The state is filled before Merge so that OnStatusChanged, which passes this
					// state to the callback, hands out the file just sent.
					keyHolder.Metadata =
						newFileHolder;
					keyHolder.Path =
						newFileHolder.
							Hash;
					keyHolder.Content =
						stream;
					keyHolder.Tags =
						oldFileBlocks;
					
					dataServices
						.
						Merge(
							key,
							toSend,
							new
							UploadState
							{
								Callback =
									asyncResult,
								Storage =
									dataServices
							},
							PickNewer);
				}
			}
		}

		/// <summary>
		/// Keeps the buffer whose archive has the higher version and takes the first one on a tie:
		/// versions 4 and 7 pick the second. If either buffer fails to decode, the first is
		/// returned.
		/// </summary>
		private byte[] PickNewer(
			byte[]
				firstBuffer,
			byte[]
				secondBuffer)
		{
			try
			{
				using(MemoryStream
					firstStream =
						new
							MemoryStream(
							firstBuffer))
							
				using(MemoryStream
					secondStream =
						new
							MemoryStream(
							secondBuffer))

				{
					ArchiveCodec.
						ArchiveItem
						firstFileHolder
							=
								Enumerables.c<ArchiveCodec.ArchiveItem>(
									ArchiveCodec.
									ReadArchive(
										settings,
										firstStream));
					ArchiveCodec.
						ArchiveItem
						secondFileHolder
							=
								Enumerables.c<ArchiveCodec.ArchiveItem>(
									ArchiveCodec.
									ReadArchive(
										settings,
										secondStream));
								
					return
						(
							firstFileHolder
								.
									Metadata.
									Version >=
								secondFileHolder
								.
									Metadata.
									Version)
									? firstBuffer
									: secondBuffer;
				}
			}
			catch
			{
				return
					firstBuffer;
			}
		}

		private void OnStatusChanged(
			object
				sender,
			EventArgs
			args)
		{
			StatusChangedEventArgs
				e =
					args
					as StatusChangedEventArgs;
					
			UploadState
				asyncResult =
					e
					.State as
					UploadState;
					
			// Passes e.IsConnected as the success flag, along with this manager and the provider's
			// state.
			if(asyncResult.Callback !=
				null)
			{
				asyncResult.Callback
					(
						e.IsConnected,
						this,
						providers[
						asyncResult.Storage]);
			}
		}

		/// <summary>
		/// Does nothing here, and TryOpen below always reports that no stream is available.
		/// </summary>
		public override void Backup(
			IEnumerable<
				SyncEntry
			>
				blocks,
			params string[]
				subfolders)
		{
		}

		public
			override bool
		TryOpen(
			out Stream
				result,
			out SerializationFormat
				provider,
			params string[] 
				subfolders)
		{
			provider =
				SerializationFormat.lx;
			result =
				null;
			
			return
				false;
		}

		public
			override void
		Clear()
		{
		}

		public
			int
		ProviderCount
		{
			get
			{
				return
					providers.Count;
			}
		}

		public override int GetCount()
		{
			return ProviderCount;
		}
		
		/// <summary>
		/// Carries the callback and the provider through the service call so the event handlers can
		/// find that provider's state.
		/// </summary>
		private
		sealed
		class
		UploadState
		{
			public
				Action<
					bool,
					IStorage,
					ISyncFile>
				Callback;

			public
					IAccountService
				Storage;
		}

		private
		sealed
			class
		DownloadState
		{
			public
				Action<
						IEnumerable<
								ISyncFile>>
					Callback;

			public
					IAccountService
				Storage;
		}
	}
}
