/*
 * Static helpers around one Serializer created in the static constructor: ResolveReferences turns
 * stored text back into model entities and attaches each one to the options, and TrySetProperty
 * writes a section onto an object, discarding any exception.
 */
namespace Core
{
	using Algorithms;
	using Behaviors;
	using Sessions;
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public static class ReferenceResolver
	{
		private static Serializer serializer;

		static ReferenceResolver()
		{
			ReferenceResolver.serializer = new Serializer(null);
		}

		public static void ResolveReferences(ReportOptions o, Dictionary<string, string> p)
		{
			foreach (INamedCollection current in ((KeyedCollectionBase<INamedCollection>)o).Items())
			{
				// A collection whose key is absent from p is skipped.
				string key = current.GetLocation().ToInvariantString();
				if (p.ContainsKey(key))
				{
					string text = p[key];
					IList list = ReferenceResolver.serializer.DeserializeAs(text, current.GetKind(), null) as IList;
					foreach (object current2 in list)
					{
						(current2 as ModelEntity).AttachTo(o);
					}
				}
			}
		}

		internal static void TrySetProperty(string o, object p)
		{
			try
			{
				ReferenceResolver.serializer.WriteSection(p, o, null);
			}
			catch (Exception)
			{
			}
		}
	}
}
