namespace App.Serialization
{
    internal sealed partial class GeneratorContext : Pellaren.EEW.Report.IReportGeneratorContext, Pellaren.EEW.TTS.ITTSMessageGeneratorContext, IAppSettingsContract
    {
        [System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "10.0.13.7005")]
        private sealed partial class SettingsJsonContext : System.Text.Json.Serialization.JsonSerializerContext, System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
        {
            private void WriteExtensionInfoCollection(System.Text.Json.Utf8JsonWriter writer, System.Collections.Generic.IReadOnlyCollection<Pellaren.EEW.Extensions.ExtensionInfo> value)
            {
                if (value == null)
                {
                    writer.WriteNullValue();
                    return;
                }

                writer.WriteStartArray();
                foreach (Pellaren.EEW.Extensions.ExtensionInfo value2 in value)
                {
                    WriteExtensionInfo(writer, value2);
                }

                writer.WriteEndArray();
            }

            /// <summary>
            /// Defines the source-generated JSON serialization contract for the model.
            /// </summary>
            public System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>> IReadOnlyDictionaryStringByteArray => _IReadOnlyDictionaryStringByteArray ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>>)Options.GetTypeInfo(typeof(System.Collections.Generic.IReadOnlyDictionary<string, byte[]>));

            private System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>> CreateStringByteDictionaryInfo(System.Text.Json.JsonSerializerOptions options)
            {
                if (!TryCreateTypeInfo<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>> jsonTypeInfo))
                {
                    System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>> collectionInfo = new System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>>
                    {
                        ObjectCreator = () => new System.Collections.Generic.Dictionary<string, byte[]>(),
                        SerializeHandler = WriteStringByteDictionary
                    };
                    jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<System.Collections.Generic.IReadOnlyDictionary<string, byte[]>, string, byte[]>(options, collectionInfo);
                    jsonTypeInfo.NumberHandling = null;
                }

                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
            }

            /// <summary>
            /// Serializer-directed value serializer for declared <see cref="T:System.Collections.Generic.IReadOnlyDictionary{System.String,System.Byte[]}"/>.
            /// </summary>
            private void WriteStringByteDictionary(System.Text.Json.Utf8JsonWriter writer, System.Collections.Generic.IReadOnlyDictionary<string, byte[]> value)
            {
                if (value == null)
                {
                    writer.WriteNullValue();
                    return;
                }

                writer.WriteStartObject();
                foreach (System.Collections.Generic.KeyValuePair<string, byte[]> item in value)
                {
                    writer.WriteBase64String(item.Key, item.Value);
                }

                writer.WriteEndObject();
            }

            /// <summary>
            /// Defines the source-generated JSON serialization contract for <see cref="T:System.Version"/>.
            /// </summary>
            public System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Version> Version => _Version ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Version>)Options.GetTypeInfo(typeof(System.Version));

            private System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Version> CreateVersionInfo(System.Text.Json.JsonSerializerOptions options)
            {
                if (!TryCreateTypeInfo<System.Version>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Version> jsonTypeInfo))
                {
                    jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<System.Version>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.VersionConverter);
                }

                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
            }

            /// <summary>
            /// Defines the source-generated JSON serialization contract for <see cref="T:System.Int32"/>.
            /// </summary>
            public System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Int32Info => _Int32 ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>)Options.GetTypeInfo(typeof(int));

            private System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> CreateInt32Info(System.Text.Json.JsonSerializerOptions options)
            {
                if (!TryCreateTypeInfo<int>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> jsonTypeInfo))
                {
                    jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<int>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int32Converter);
                }

                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
            }

            /// <summary>
            /// Defines the source-generated JSON serialization contract for <see cref="T:System.String"/>.
            /// </summary>
            public System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> String => _String ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>)Options.GetTypeInfo(typeof(string));

            private System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> CreateStringInfo(System.Text.Json.JsonSerializerOptions options)
            {
                if (!TryCreateTypeInfo<string>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> jsonTypeInfo))
                {
                    jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<string>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.StringConverter);
                }

                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
            }

            /// <summary>
            /// The default <see cref="T:System.Text.Json.Serialization.JsonSerializerContext"/> associated with the current <see cref="T:System.Text.Json.Serialization.JsonSerializerContext"/>.
            /// </summary>
            /// <returns>Runtime-provided <see cref="T:System.Text.Json.Serialization.JsonSerializerContext"/> which can be used to configure <see cref="N:System.Text.Json"/> behavior.</returns>
            public static SettingsJsonContext Default { get; }
            /// <summary>
            /// The source-generated options associated with this context.
            /// </summary>
            protected override System.Text.Json.JsonSerializerOptions GeneratedSerializerOptions { get; } = s_defaultOptions;

            /// <summary>
            /// Initializes a new instance of the <see cref="T:App.Serialization.GeneratorContext.SettingsJsonContext"/> class.
            /// </summary>
            public SettingsJsonContext() : base(null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="T:App.Serialization.GeneratorContext.SettingsJsonContext"/> class.
            /// </summary>
            public SettingsJsonContext(System.Text.Json.JsonSerializerOptions options) : base(options)
            {
            }

            static SettingsJsonContext()
            {
                s_defaultOptions = new System.Text.Json.JsonSerializerOptions();
                Default = new SettingsJsonContext(new System.Text.Json.JsonSerializerOptions(s_defaultOptions));
                EncodedPropertyName1 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 794, 4, 209, 1311497220));
                EncodedPropertyName2 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 798, 9, 141, -1334549578));
                EncodedPropertyName3 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 807, 17, 37, 1985787799));
                EncodedPropertyName4 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 824, 4, 114, -839991836));
                EncodedPropertyName5 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 828, 8, 63, 702152752));
                EncodedPropertyName6 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 836, 16, 133, -437679312));
                EncodedPropertyName7 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 852, 10, 43, 1572885977));
                EncodedPropertyName8 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 862, 16, 84, -577788810));
                EncodedPropertyName9 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 878, 23, 109, 1006024933));
                EncodedPropertyName10 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 901, 21, 49, 1407245861));
                EncodedPropertyName11 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 922, 13, 249, -53384615));
                EncodedPropertyName12 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 935, 25, 109, 1705691176));
                EncodedPropertyName13 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 960, 23, 19, -2023444570));
                EncodedPropertyName14 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 983, 12, 130, 876324806));
                EncodedPropertyName15 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 995, 7, 246, 86824089));
                EncodedPropertyName16 = System.Text.Json.JsonEncodedText.Encode(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 1002, 4, 111, -594838757));
            }

            private static bool TryCreateTypeInfo<TJsonMetadataType>(System.Text.Json.JsonSerializerOptions options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
            {
                System.Text.Json.Serialization.JsonConverter converter = FindConverter(typeof(TJsonMetadataType), options);
                if (converter != null)
                {
                    jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
                    return true;
                }

                jsonTypeInfo = null;
                return false;
            }

            private static System.Text.Json.Serialization.JsonConverter FindConverter(System.Type converterForType, System.Text.Json.JsonSerializerOptions options)
            {
                for (int i = 0; i < options.Converters.Count; i++)
                {
                    System.Text.Json.Serialization.JsonConverter converter = options.Converters[i];
                    if (converter != null
                        && converter.CanConvert(converterForType))
                    {
                        return ResolveConverter(converterForType, converter, options, false);
                    }
                }

                return null;
            }

            private static System.Text.Json.Serialization.JsonConverter ResolveConverter(System.Type type, System.Text.Json.Serialization.JsonConverter converter, System.Text.Json.JsonSerializerOptions options, bool validate = true)
            {
                if (validate && !converter.CanConvert(type))
                {
                    throw new System.InvalidOperationException(string.Format(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 662, 58, 121, -2102550308), converter.GetType(), type));
                }

                if (converter is System.Text.Json.Serialization.JsonConverterFactory factory)
                {
                    converter = factory.CreateConverter(type, options);
                    if (converter == null || converter is System.Text.Json.Serialization.JsonConverterFactory)
                    {
                        throw new System.InvalidOperationException(string.Format(StringLookup.Decoder<StringLookup.DefaultKey>.Decode(ChunkGroupD.GroupDChunk3, 720, 74, 146, 757763092), factory.GetType()));
                    }
                }

                return converter;
            }

            /// <inheritdoc cref="System.Text.Json.Serialization.JsonSerializerContext.GetTypeInfo(System.Type)"/>
            public override System.Text.Json.Serialization.Metadata.JsonTypeInfo GetTypeInfo(System.Type type)
            {
                Options.TryGetTypeInfo(type, out System.Text.Json.Serialization.Metadata.JsonTypeInfo typeInfo);
                return typeInfo;
            }

            System.Text.Json.Serialization.Metadata.JsonTypeInfo System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver.GetTypeInfo(System.Type type, System.Text.Json.JsonSerializerOptions options)
            {
                if (type == typeof(bool))
                {
                    return CreateBooleanTypeInfo(options);
                }

                if (type == typeof(System.Collections.Generic.Dictionary<string, byte[]>))
                {
                    return CreateDictionaryStringByteArrayInfo(options);
                }

                if (type == typeof(System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<Components.BuildRequest>>))
                {
                    return CreateDictionaryStringHashSetComponentInfo(options);
                }

                if (type == typeof(Pellaren.EEW.Extensions.ExtensionInfo))
                {
                    return CreateExtensionInfoTypeInfo(options);
                }

                if (type == typeof(System.Collections.Generic.HashSet<Components.BuildRequest>))
                {
                    return CreateHashSetComponentInfo(options);
                }

                if (type == typeof(Components.BuildRequest))
                {
                    return CreateTypeInfo(options);
                }

                if (type == typeof(System.Collections.Generic.IList<string>))
                {
                    return CreateStringListInfo(options);
                }

                if (type == typeof(byte[]))
                {
                    return CreateByteArrayTypeInfo(options);
                }

                if (type == typeof(System.Collections.Generic.IReadOnlyCollection<Pellaren.EEW.Extensions.ExtensionInfo>))
                {
                    return CreateExtensionInfoCollectionInfo(options);
                }

                if (type == typeof(System.Collections.Generic.IReadOnlyDictionary<string, byte[]>))
                {
                    return CreateStringByteDictionaryInfo(options);
                }

                if (type == typeof(GeneratorContext))
                {
                    return CreateSettingsTypeInfo(options);
                }

                if (type == typeof(TileSourceKind))
                {
                    return ResolveTypeInfo(options);
                }

                if (type == typeof(System.Version))
                {
                    return CreateVersionInfo(options);
                }

                if (type == typeof(byte))
                {
                    return CreateByteTypeInfo(options);
                }

                if (type == typeof(int))
                {
                    return CreateInt32Info(options);
                }

                if (type == typeof(string))
                {
                    return CreateStringInfo(options);
                }

                return null;
            }
        }
    }
}
