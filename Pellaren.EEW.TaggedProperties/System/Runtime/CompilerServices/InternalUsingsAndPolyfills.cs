#if DEFINE_NullableAttribute
namespace System.Runtime.CompilerServices {
	[AttributeUsage(
		AttributeTargets.Class |
		AttributeTargets.Event |
		AttributeTargets.Field |
		AttributeTargets.GenericParameter |
		AttributeTargets.Parameter |
		AttributeTargets.Property |
		AttributeTargets.ReturnValue,
		AllowMultiple = false,
		Inherited = false
	)]
	internal sealed class NullableAttribute : Attribute {
		public readonly byte[] NullableFlags;
		public NullableAttribute(byte c) { NullableFlags = new byte[] { c }; }
		public NullableAttribute(byte[] c) { NullableFlags = c; }
	}

	[AttributeUsage(
		AttributeTargets.Class |
		AttributeTargets.Delegate |
		AttributeTargets.Interface |
		AttributeTargets.Method |
		AttributeTargets.Struct,
		AllowMultiple = false,
		Inherited = false
	)]
	internal sealed class NullableContextAttribute : Attribute {
		public readonly byte Flag;
		public NullableContextAttribute(byte c) { Flag = c; }
	}
}
#endif

#if DEFINE_EmbeddedAttribute
namespace Microsoft.CodeAnalysis {
	[AttributeUsage(
		AttributeTargets.Class |
		AttributeTargets.Struct |
		AttributeTargets.Enum |
		AttributeTargets.Constructor |
		AttributeTargets.Method |
		AttributeTargets.Property |
		AttributeTargets.Field |
		AttributeTargets.Event |
		AttributeTargets.Interface |
		AttributeTargets.Delegate)
	]
	internal sealed class EmbeddedAttribute : Attribute { }
}
#endif

#if DEFINE_RefSafetyRulesAttribute
namespace System.Runtime.CompilerServices {
	[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
	internal sealed class RefSafetyRulesAttribute : Attribute {
		public readonly int Version;
		public RefSafetyRulesAttribute(int c) => Version = c;
	}
}
#endif
