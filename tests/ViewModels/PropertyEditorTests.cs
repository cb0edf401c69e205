/*
 * Checks which editor view model ViewModelFactory.Create picks for a binding's declared type. It
 * also checks that the chosen editors write edited values back through SetValue. Box is a minimal
 * binding whose value sits in a public field, so tests can read what was written.
 */
using App.Serialization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using DialogHostAvalonia;
using PropertyBindings;
using Xunit;

namespace Pellaren.EEW.Tests.ViewModels;

/// <summary>
/// The type is given apart from the value, so a null value still picks an editor by type.
/// </summary>
sealed class Box(Type type, object? value) : IValueBinding {
	public object? Value = value;
	public Type BindingType => type;
	public object GetValue() => Value!;
	public void SetValue(object value) => Value = value;
}

public class PropertyEditorTests {
	/// <summary>
	/// Enums get a selector and int gets a text setting. String and Version get a value editor. An
	/// enum set gets the tick-box collection, other typed sets and lists get a collection binding,
	/// and a non-generic ArrayList gets a command.
	/// </summary>
	[Theory]
	[InlineData(typeof(DayOfWeek), DayOfWeek.Monday, typeof(FieldSelector))]
	[InlineData(typeof(string), "x", typeof(ValueViewModel))]
	[InlineData(typeof(int), 3, typeof(TextSetting))]
	[InlineData(typeof(HashSet<DayOfWeek>), null, typeof(StaticFieldCollection<DayOfWeek>))]
	[InlineData(typeof(ISet<int>), null, typeof(CollectionBinding<int>))]
	[InlineData(typeof(List<string>), null, typeof(CollectionBinding<string>))]
	[InlineData(typeof(System.Collections.ArrayList), null, typeof(CommandViewModel))]
	[InlineData(typeof(Version), null, typeof(ValueViewModel))]
	public void EditorIsChosenByType(Type type, object? value, Type editor) =>
		Assert.IsType(editor, ViewModelFactory.Create(new Box(type, value)));

	[Fact]
	public void SelectorAndTextWriteBackTheirValue() {
		var day = new Box(typeof(DayOfWeek), DayOfWeek.Monday);
		var selector = (FieldSelector)ViewModelFactory.Create(day);
		Assert.Equal(7, selector.Options.Count);
		Assert.Equal("Monday", selector.SelectedOption.Name);
		// DayOfWeek options start at Sunday, so index 5 is Friday.
		selector.SelectedOption = selector.Options[5];
		Assert.Equal(DayOfWeek.Friday, day.Value);

		var number = new Box(typeof(int), 3);
		((TextSetting)ViewModelFactory.Create(number)).TextValue = "42";
		Assert.Equal(42, number.Value);
	}

	[AvaloniaFact]
	public void EnumSetWritesTheTickedValuesInDeclarationOrder() {
		// ShowDialog needs a shown DialogHost with this identifier. The shell provides the same
		// one.
		var host = new DialogHost { Identifier = @"global\cre-access" };
		new Window { Content = host }.Show();
		var days = new Box(typeof(HashSet<DayOfWeek>), new HashSet<DayOfWeek> { DayOfWeek.Sunday, DayOfWeek.Friday });
		var editor = (StaticFieldCollection<DayOfWeek>)ViewModelFactory.Create(days);
		Assert.Equal([DayOfWeek.Sunday, DayOfWeek.Friday], editor.Entries.Where(e => e.IsSelected).Select(e => e.Info.Value));

		// Friday, at index 5, is unticked and Monday, at index 1, is ticked.
		editor.Entries[5].IsSelected = false;
		editor.Entries[1].IsSelected = true;
		_ = DialogHostService.ShowDialog(editor);
		// The command writes the ticked values to the binding and closes the dialog.
		editor.Command.Execute(null);
		Assert.Equal([DayOfWeek.Sunday, DayOfWeek.Monday], (HashSet<DayOfWeek>)days.Value!);
		Assert.False(host.IsOpen);
	}
}
