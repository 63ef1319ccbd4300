// Stand-in for OneLine.
using System;

namespace OneLine
{
	public class SeparatorAttribute : Attribute { public SeparatorAttribute(string title) { } }
	public class OneLineAttribute : Attribute { }
	public class HideLabelAttribute : Attribute { }
}
