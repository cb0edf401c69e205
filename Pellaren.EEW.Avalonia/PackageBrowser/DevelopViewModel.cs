/*
 * Backs a developer settings view. It has an observable enabled flag with a command that sets it,
 * text that edits the shared generator context's hot-reload path list, and a command that launches
 * a debugger or, if one is already attached, posts a localized snackbar notice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using App.Serialization;

namespace PackageBrowser {
	internal sealed partial class DevelopViewModel : ViewModelBase {
		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private bool m_isEnabled;

		[CommunityToolkit.Mvvm.Input.RelayCommand]
		public void ToggleEnabled() {
			IsEnabled = 180339521 + ResourceValues.TableValue620 != 0;
		}

		private static readonly char[] s_pathSeparators;
		/// <summary>
		/// Builds the split separator set once. Its size and slot indices come from resource table
		/// values, and one slot holds the same character that HotReloadPaths joins with.
		/// </summary>
		static DevelopViewModel() {
			var separators = new char[ResourceValues.TableValue736 ^ 569877532];
			separators[StringLookup.ConstTable.Decrypt(325545896, ResourceValues.TableValue624)] = (char)(555457373 * ResourceValues.TableValue800);
			separators[180339521 + ResourceValues.TableValue620] = (char)(2075427158 ^ ResourceValues.TableValue784);
			s_pathSeparators = separators;
		}
		public string HotReloadPaths {
			// Joins with the same character stored in s_pathSeparators, so text read here splits
			// back into the same list. A null list reads as an empty string.
			get => string.Join(
				(char)(2075427158 ^ ResourceValues.TableValue784),
				GeneratorContext.Instance.HotReloadExtensionPaths ?? new List<string>()
			);
			set => GeneratorContext.Instance.HotReloadExtensionPaths = value.Split(
				s_pathSeparators, (StringSplitOptions)(180339521 + ResourceValues.TableValue620)
			);
		}

		[CommunityToolkit.Mvvm.Input.RelayCommand]
		public static void LaunchDebugger() {
			if (Debugger.IsAttached)
				Material.Styles.Controls.SnackbarHost.Post(LocalizeExtension.Localize(StringLookup.Decoder<StringLookup.DefaultKey>.GetString(ChunkGroupA.GroupAChunk4, 1903, 31, 57, 1624336111)), StringLookup.Decoder<StringLookup.DefaultKey>.GetString(ChunkGroupA.GroupAChunk4, 1934, 4, 241, 1827202244), Avalonia.Threading.DispatcherPriority.Normal);
			else
				Debugger.Launch();
		}
	}
}
