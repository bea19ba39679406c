/*
 * Two options, First and All, for how a title is cased.
 */
namespace ZalreRen.Helpers
{
	public enum TitleCase
	{
		First,
		All
	}
}
