/*
 * Describes a request to build or remove an element and gives it value equality, so two separately
 * built requests can match. Equals and GetHashCode look only at Type, IsRemoval and, for
 * non-removals, the content of BuilderProperties; Name, Priority and ObjectProperties never affect
 * them. The With methods return shallow copies, so a copy shares dictionaries with its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Components;

/// <summary>
/// A request to build or remove an element, described by its type and builder properties.
/// </summary>
internal sealed class BuildRequest : IEquatable<BuildRequest>
{
    public string Type { get; private set; }
    public bool IsRemoval { get; private set; }
    public IReadOnlyDictionary<string, byte[]> BuilderProperties { get; private set; }
    public string Name { get; set; }
    public int Priority { get; set; }
    public Dictionary<string, byte[]> ObjectProperties { get; set; } = new Dictionary<string, byte[]>();

    public BuildRequest(string type, IReadOnlyDictionary<string, byte[]> builderProperties) : this(type, false, builderProperties)
    {
    }

    public BuildRequest(string type, bool isRemoval) : this(type, isRemoval, new Dictionary<string, byte[]>())
    {
    }

    /// <summary>
    /// System.Text.Json uses this constructor to fill the properties that have private setters.
    /// </summary>
    [JsonConstructor]
    public BuildRequest(string type, bool isRemoval, IReadOnlyDictionary<string, byte[]> builderProperties)
    {
        Type = type;
        IsRemoval = isRemoval;
        BuilderProperties = builderProperties;
    }

    /// <summary>
    /// Returns a copy with the given type and builder properties; a null argument keeps the current value.
    /// </summary>
    public BuildRequest WithTypeAndProperties(string type, IReadOnlyDictionary<string, byte[]> builderProperties)
    {
        // MemberwiseClone copies references, so the copy and the original share the same
        // ObjectProperties dictionary.
        var result = (BuildRequest)MemberwiseClone();
        if (type != null)
            result.Type = type;
        if (builderProperties != null)
            result.BuilderProperties = builderProperties;
        return result;
    }

    /// <summary>
    /// Returns a copy with the given removal flag.
    /// </summary>
    public BuildRequest WithRemoval(bool isRemoval)
    {
        var result = (BuildRequest)MemberwiseClone();
        result.IsRemoval = isRemoval;
        return result;
    }

    public bool Equals(BuildRequest other)
    {
        if (other == null)
            return false;
        if (ReferenceEquals(this, other))
            return true;
        if (Type != other.Type)
            return false;
        if (IsRemoval != other.IsRemoval)
            return false;
        // Removal requests of the same type compare equal whatever their builder properties hold;
        // GetHashCode skips them too, to stay consistent.
        if (IsRemoval)
            return true;
        // Matching counts plus finding every key in the other dictionary proves both hold the same
        // key set.
        if (BuilderProperties.Count != other.BuilderProperties.Count)
            return false;
        foreach (var pair in BuilderProperties)
        {
            if (!other.BuilderProperties.TryGetValue(pair.Key, out var otherValue))
                return false;
            // Byte arrays are compared by content, so separate arrays holding the same bytes count
            // as equal.
            if (!pair.Value.SequenceEqual(otherValue))
                return false;
        }
        return true;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as BuildRequest);
    }

    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(Type);
        hash.Add(IsRemoval);
        if (IsRemoval)
            return hash.ToHashCode();
        // Sorting keys ordinally gives equal dictionaries the same hash whatever their enumeration
        // order, matching the order-free comparison in Equals.
        foreach (var pair in BuilderProperties.OrderBy(p => p.Key, StringComparer.Ordinal))
        {
            hash.Add(pair.Key);
            hash.AddBytes(pair.Value);
        }
        return hash.ToHashCode();
    }
}
