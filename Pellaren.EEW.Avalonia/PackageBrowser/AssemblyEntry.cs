/*
 * Pairs an assembly name with its Version in a positional record, which compares by value.
 */
using System;

namespace PackageBrowser;

internal sealed record AssemblyEntry(string Name, Version Version);
