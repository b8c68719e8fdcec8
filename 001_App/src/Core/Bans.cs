/*
 * Carries a text with its title, weight, language and region as public fields.
 */
namespace Core
{
	public sealed class
		TextEntry
	{
		public string Text;
		public string Title;
		public float Weight;
		public string Language;
		public string Region;
	}
}
