namespace Behaviors {
	using System;

	/// <summary>
	/// Marks a field or property that <see cref="Serializer" /> writes and reads. Without a
	/// PropertyName the member's own name is used.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class JsonMemberAttribute : Attribute {
		private string propertyName;
		private RequiredMode required = RequiredMode.Default;
		private bool ignore;

		public JsonMemberAttribute() {
		}

		public JsonMemberAttribute(string propertyName) {
			this.propertyName = propertyName;
		}

		/// <summary>
		/// Name of the member in the text, or null for the member's own name
		/// </summary>
		public string PropertyName {
			get { return propertyName; }
			set { propertyName = value; }
		}

		/// <summary>
		/// Whether the member must be present, and whether it may be null, when read
		/// </summary>
		public RequiredMode Required {
			get { return required; }
			set { required = value; }
		}

		/// <summary>
		/// Ignored members are never written or read
		/// </summary>
		public bool Ignore {
			get { return ignore; }
			set { ignore = value; }
		}
	}
}
