// Stand-in for OPS Obfuscator (OPS.Obfuscator.Attribute): the marker attributes, empty.
using System;

namespace OPS.Obfuscator.Attribute
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public partial class DoNotRenameAttribute : System.Attribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public partial class DoNotObfuscateClassAttribute : System.Attribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public partial class DoNotObfuscateMethodBodyAttribute : System.Attribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public partial class DoNotUseClassForFakeCodeAttribute : System.Attribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public partial class NoObfuscationAttribute : System.Attribute { }
}
