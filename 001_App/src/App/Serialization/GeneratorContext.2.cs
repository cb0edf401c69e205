using System.Text.Json.Serialization;
using Pellaren.EEW.Extensions;
using Pellaren.EEW.Report;
using Pellaren.EEW.TTS;

namespace App.Serialization {
	internal sealed partial class GeneratorContext : IReportGeneratorContext, ITTSMessageGeneratorContext, IAppSettingsContract {
		[JsonSerializable(typeof(ExtensionInfo))]
		private sealed partial class SettingsJsonContext : JsonSerializerContext { }
	}
}
