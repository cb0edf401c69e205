/*
 * Edits a value chosen from the public static fields of its type. The constructor turns each
 * browsable field into a FieldOption that holds the field's value and its localized name and
 * description. It then preselects the option whose value equals the current value. Picking another
 * option writes that option's value back through the binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using Pellaren.EEW.Core;
using PackageBrowser;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace PropertyBindings {
	internal sealed partial class FieldSelector : ValueViewModel {
		/// <summary>
		/// The available options.
		/// </summary>
		public Collection<FieldOption> Options {
			get { return _Options; }
		}
		readonly Collection<FieldOption> _Options;

		public FieldSelector(IValueBinding binding) : base(binding) {
			// Fields marked Browsable(false) are left out of the choices.
			_Options = new(ValueType.GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => f.IsBrowsable()).Select(f => new FieldOption(f)).ToList());
			// Set through the field, so opening the editor writes nothing back.
			selectedOption = _Options.FirstOrDefault(o => Equals(o.Value, Value));
		}

		/// <summary>
		/// The selected option.
		/// </summary>
		[ObservableProperty]
		FieldOption selectedOption;

		partial void OnSelectedOptionChanged(FieldOption value) {
			// A null selection, for example when no option matched the current value, leaves the
			// bound value unchanged.
			if (value == null) return;
			Value = value.Value;
		}
	}

	/// <summary>
	/// One choice in a FieldSelector: the field's value plus display text, with Name as the primary
	/// text and Description as the fallback.
	/// </summary>
	internal sealed class FieldOption : ViewModelBase, ILocalizedText {
		/// <summary>
		/// The value of the field.
		/// </summary>
		public object Value {
			get { return _Value; }
		}
		readonly object _Value;
		/// <summary>
		/// The display name.
		/// </summary>
		public string Name {
			get { return _Name; }
		}
		readonly string _Name;
		/// <summary>
		/// The culture of <see cref="Name"/>.
		/// </summary>
		public CultureInfo NameCulture {
			get { return _NameCulture; }
		}
		readonly CultureInfo _NameCulture;
		/// <summary>
		/// The description.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		readonly string _Description = "";
		/// <summary>
		/// The culture of <see cref="Description"/>.
		/// </summary>
		public CultureInfo DescriptionCulture {
			get { return _DescriptionCulture; }
		}
		readonly CultureInfo _DescriptionCulture;
		string ILocalizedText.PrimaryName => Name;
		CultureInfo ILocalizedText.PrimaryCulture => NameCulture;
		string ILocalizedText.FallbackName => Description;
		CultureInfo ILocalizedText.FallbackCulture => DescriptionCulture;

		public FieldOption(FieldInfo field) {
			// The null target reads the static field.
			_Value = field.GetValue(null);
			// Attributes are read inside the assembly's localization scope.
			// ReadLastReturnedCulture is called right after each attribute's text is read, so each
			// culture matches the text it follows.
			using (var scope = Localization.EnterAssemblyScope(field.DeclaringType.Assembly)) {
				var displayName = field.GetCustomAttribute<DisplayNameAttribute>();
				if (displayName != null) {
					_Name = displayName.DisplayName;
					_NameCulture = scope.ReadLastReturnedCulture();
				}
				else {
					// Without a DisplayName attribute, the field's own identifier is shown, marked
					// as invariant culture.
					_Name = field.Name;
					_NameCulture = CultureInfo.InvariantCulture;
				}
				var description = field.GetCustomAttribute<DescriptionAttribute>();
				if (description != null) {
					_Description = description.Description;
					_DescriptionCulture = scope.ReadLastReturnedCulture();
				}
				else {
					// Without a Description attribute, the description stays empty.
					_DescriptionCulture = CultureInfo.InvariantCulture;
				}
			}
		}
	}
}
