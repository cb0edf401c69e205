/*
 * Lets the user pick a builder from a list, edit its properties, and close the dialog with the
 * chosen builder plus a BuildRequest. The request carries the builder's assembly-qualified type
 * name and the edited property values. Selecting a builder creates a fresh value dictionary that
 * is shared with a new property editor, and clearing the selection drops both. Confirming with no
 * usable selection falls back to cancelling.
 */
namespace PackageBrowser;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using App.Serialization;
using Components;
using PropertyBindings;
using CommunityToolkit.Mvvm.Input;
/// <summary>
/// Pairs an item with a command that closes the current dialog, returning the result given at
/// construction (null by default).
/// </summary>
internal sealed class CommandItem:ItemModel{public CommandItem(object item,object result=null):base(item,new CommandAdapter(result)){}
private sealed class CommandAdapter:System.Windows.Input.ICommand{private readonly object result;public CommandAdapter(object result){this.result=result;}
public event System.EventHandler CanExecuteChanged;
public bool CanExecute(object parameter){return StringLookup.ConstTable.Decrypt(180339521,ResourceValues.TableValue620)!=0;}
public void Execute(object parameter){DialogHostService.CloseDialogWithResult(result);}}}
/// <summary>
/// propertyValues is the same dictionary instance handed to the current PropertyEditor, and both
/// are replaced together on each selection change, so ConfirmSelection sends the values tied to the
/// selected builder.
/// </summary>
internal sealed class BuilderListViewModel:ViewModelBase{private readonly ObservableCollection<BuilderItem>builders;private BuilderItem selectedBuilder;private PropertyListViewModel propertyEditor;private Dictionary<string, byte[]>propertyValues;
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.RelayCommandGenerator","8.4.0.0")]private RelayCommand confirmCommand;
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.RelayCommandGenerator","8.4.0.0")]private RelayCommand cancelCommand;
/// <summary>
/// Each builder is wrapped once here, so its display name is resolved only at construction.
/// </summary>
public BuilderListViewModel(IEnumerable<Pellaren.EEW.IBuilder>builders){this.builders=new(System.Linq.Enumerable.Select(builders,b=>new BuilderItem(b)));}
public ObservableCollection<BuilderItem>Builders=>builders;
/// <summary>
/// Closes without a result when nothing is selected, when the builder type has no
/// assembly-qualified name, or when no value dictionary exists. Otherwise the dialog result is a
/// tuple of the builder and the request.
/// </summary>
public void ConfirmSelection(){var item=SelectedBuilder;if(item==null){CancelSelection();return;}string typeName=item.Builder.GetType().AssemblyQualifiedName;if(typeName==null||propertyValues==null){CancelSelection();return;}DialogHostService.CloseDialogWithResult((item.Builder,new BuildRequest(typeName,propertyValues)));}
public static void CancelSelection(){DialogHostService.CloseDialog();}
/// <summary>
/// The setter does nothing for an equal value. OnSelectedBuilderChanged runs between the changing
/// and changed notifications, so PropertyEditor is already replaced when the SelectedBuilder change
/// is raised.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.ObservablePropertyGenerator","8.4.0.0")][global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]public BuilderItem SelectedBuilder{get=>selectedBuilder;set{if(!EqualityComparer<BuilderItem>.Default.Equals(selectedBuilder,value)){OnPropertyChanging(nameof(SelectedBuilder));selectedBuilder=value;OnSelectedBuilderChanged(value);OnPropertyChanged(nameof(SelectedBuilder));}}}
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.ObservablePropertyGenerator","8.4.0.0")][global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]public PropertyListViewModel PropertyEditor{get=>propertyEditor;set{if(!EqualityComparer<PropertyListViewModel>.Default.Equals(propertyEditor,value)){OnPropertyChanging(nameof(PropertyEditor));propertyEditor=value;OnPropertyChanged(nameof(PropertyEditor));}}}
/// <summary>
/// A non-null selection always gets a new empty dictionary, so values entered for a previously
/// selected builder are discarded. Null clears both the editor and the values, which makes
/// ConfirmSelection cancel.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.ObservablePropertyGenerator","8.4.0.0")]private void OnSelectedBuilderChanged(BuilderItem value)
{if(value!=null){Pellaren.EEW.IBuilder builder=value.Builder;Dictionary<string, byte[]>values;propertyValues=values=new Dictionary<string, byte[]>();PropertyEditor=new PropertyListViewModel(builder,values);}else{PropertyEditor=null;propertyValues=null;}}
/// <summary>
/// Both commands are created on first access and then reused.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.RelayCommandGenerator","8.4.0.0")][global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]public IRelayCommand ConfirmCommand=>confirmCommand??=new RelayCommand(new System.Action(ConfirmSelection));
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.RelayCommandGenerator","8.4.0.0")][global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]public IRelayCommand CancelCommand=>cancelCommand??=new RelayCommand(new System.Action(CancelSelection));}
internal sealed class BuilderItem{public Pellaren.EEW.IBuilder Builder{get;private set;}public string Name{get;private set;}public System.Globalization.CultureInfo Culture{get;private set;}
/// <summary>
/// The culture is passed by reference, starting from the current UI culture, and whatever culture
/// the call leaves in it is stored in Culture. A builder that is not an INamedComponent makes the
/// cast throw InvalidCastException.
/// </summary>
public BuilderItem(Pellaren.EEW.IBuilder builder){Builder=builder;System.Globalization.CultureInfo culture=Pellaren.EEW.SharedCultures.CurrentUICulture;Name=((Pellaren.EEW.ComponentModel.INamedComponent)builder).GetName(ref culture);Culture=culture;}}
internal sealed partial class PropertyListViewModel:ViewModelBase{private readonly IReadOnlyCollection<LocalizedProperty>properties;public IReadOnlyCollection<LocalizedProperty>Properties=>properties;
public PropertyListViewModel(object target,Dictionary<string, byte[]>values){properties=CreateProperties(target,values);}
/// <summary>
/// A target that is not an IPropertiesHolder yields an empty collection. Every property gets the
/// same target and the same shared values dictionary.
/// </summary>
private static Collection<LocalizedProperty>CreateProperties(object target,Dictionary<string, byte[]>values)
{switch(target){case Pellaren.EEW.IPropertiesHolder holder:var result=new Collection<LocalizedProperty>();foreach(var property in holder.GetProperties()){result.Add(new LocalizedProperty(property,target,values));}return result;default:return new Collection<LocalizedProperty>();}}}
