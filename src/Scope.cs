/*
 * Tells a Writer whether to wrap its text in a namespace block.
 */
namespace xNetBuilder
{
	public enum Scope
	{
		Normal,
		Nested
	}
}
