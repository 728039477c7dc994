using System;

namespace xNetBuilder
{
	/// <summary>
	/// Called for each valid assembly found. fMakeSelected is false there.
	/// </summary>
	public delegate void AddAssemblyItem(AssemblyItem item, bool fMakeSelected);
	/// <summary>
	/// Dump raises this once per assembly with null event arguments.
	/// </summary>
	public delegate void ProgessIndicator(object sender, EventArgs e);
}
