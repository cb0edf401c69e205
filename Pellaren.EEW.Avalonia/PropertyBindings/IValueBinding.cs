/*
 * Untyped get and set access to a value, with BindingType naming the Type involved.
 */
using System;

namespace PropertyBindings
{
	internal interface IValueBinding
	{
		Type BindingType { get; }
		object GetValue();
		void SetValue(object value);
	}
}
