using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using Pellaren.EEW.ComponentModel;

namespace Pellaren.EEW {
	/// <summary>An object whose settings are edited and saved through its property descriptors.</summary>
	public interface IPropertiesHolder {
		/// <summary>The settings: by default the browsable writable properties.</summary>
		IEnumerable<PropertyDescriptor> GetProperties() => TypeDescriptor.GetProperties(this).Cast<PropertyDescriptor>().Where(p => !p.IsReadOnly && p.IsBrowsable);
	}

	/// <summary>Builds a component (a source worker, a generator…) from its settings.</summary>
	public interface IBuilder : IPropertiesHolder, INamedComponent {
		/// <exception cref="BuildException">The settings do not make a component.</exception>
		object Build(ref CultureInfo culture);
	}

	/// <summary>A builder of <typeparamref name="T"/>; extensions export it under this type.</summary>
	public interface IBuilder<out T> : IBuilder { }

	public class BuildException : Exception {
		public BuildException(string message) : base(message) { }
		public BuildException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>Saved settings could not be applied, or the build failed.</summary>
	public class ModelApplyingException(string message, Exception inner) : BuildException(message, inner);
}

namespace Pellaren.EEW.ComponentModel {
	public interface INamedComponent {
		/// <summary>The display name; <paramref name="culture"/> becomes the culture of the text.</summary>
		string GetName(ref CultureInfo culture);
	}

	/// <summary>Collects the components of one kind that the user adds from its builders.</summary>
	public interface IComponentCollector {
		/// <summary>Builders without settings get their component added automatically.</summary>
		bool IsAutomatic { get; }
		IEnumerable<IBuilder> Builders { get; }
		IList Components { get; }
	}

	public abstract class ComponentCollector<T> : IComponentCollector, INamedComponent {
		readonly ObservableCollection<T> _components = [];

		protected ComponentCollector() {
			_components.CollectionChanged += (s, e) => OnComponentsChange(s!, e);
		}

		[ImportMany(AllowRecomposition = true)]
		public IEnumerable<IBuilder<T>> Builders { get; private set; } = [];
		IEnumerable<IBuilder> IComponentCollector.Builders => Builders;

		public ObservableCollection<T> Components => _components;
		IList IComponentCollector.Components => _components;

		public abstract string GetName(ref CultureInfo culture);

		public virtual bool IsEnabled => true;
		bool IComponentCollector.IsAutomatic => IsEnabled;

		protected virtual void OnComponentsChange(object sender, NotifyCollectionChangedEventArgs e) { }
	}

	/// <summary>Saves the property with System.Text.Json instead of the compact serializer.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Assembly, Inherited = true)]
	public sealed class JsonSerializedPropertyAttribute : Attribute { }

	/// <summary>A display name looked up as <c>Path/…/name</c> in the localized resources; the name itself when absent.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class LocalizableDisplayNameAttribute(string name, string description) : DisplayNameAttribute(name) {
		public string[] Path { get; set; } = [];
		public string Description { get; } = description;

		public override string DisplayName {
			get {
				var culture = SharedCultures.CurrentUICulture;
				using var res = new LocalizedResource("", ref culture);
				IMessageStringSet? set = res.RootMessageStringSet;
				foreach (var key in Path) set = set?.GetStringSet(key);
				var text = set?.GetString(DisplayNameValue);
				Core.Localization.ReportReturnedCulture(text is null ? CultureInfo.InvariantCulture : culture);
				return text ?? DisplayNameValue;
			}
		}
	}

	/// <summary>
	/// Declares which newer versions of an assembly stay compatible: those that keep the first
	/// <see cref="SignificantParts"/> parts of the version required (1 = same major version).
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class VersioningModelAttribute(int significantParts) : Attribute {
		public int SignificantParts { get; } = significantParts;

		public bool IsCompatible(Version required, Version loaded) {
			if (loaded < required) return false;
			int[] r = [required.Major, required.Minor, required.Build, required.Revision];
			int[] l = [loaded.Major, loaded.Minor, loaded.Build, loaded.Revision];
			for (int i = 0; i < SignificantParts && i < 4; i++) if (r[i] != l[i]) return false;
			return true;
		}
	}
}
