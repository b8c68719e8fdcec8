/*
 * A mutable ISyncFile slot, one for each provider, that CloudSyncManager fills with the metadata,
 * path, content and tags of the last upload or download. Index is fixed by the internal
 * constructor. HasMetadata turns true once Metadata has been set to a non-null value.
 */
namespace Sessions
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Archive;

	public
		sealed
		class
		ProviderState
		:
		ISyncFile
	{
		private SettingRecord
			metadata;

		private string
			path;

		private Stream
			content;

		private IList
			<MetadataTag>
			tags;

		private int
		index;

		public SettingRecord Metadata
		{
			get
			{
				return
					metadata;
			}
			set
			{
				metadata =
					value;
			}
		}

		public
			string
		Path
		{
			get
			{
				return
					path;
			}
			set
			{
				path =
					value;
			}
		}

		public
			Stream
		Content
		{
			get
			{
				return
					content;
			}
			set
			{
				content =
					value;
			}
		}

		public
			IList<MetadataTag>
		Tags
		{
			get
			{
				return tags;
			}
			set
			{
				tags = value;
			}
		}

		public
			int
		Index
		{
			get
			{
				return
				index;
			}
			private set
			{
				index =
					value;
			}
		}

		public
			bool
		HasMetadata
		{
			get
			{
				return
					(
						null !=
						Metadata);
			}
		}
		
		internal
		ProviderState(int
			index)
		{
			Index =
				index;
		}
	}
}
