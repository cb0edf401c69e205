/*
 * Immutable pair of two strings, compared by value as a record.
 */
namespace PackageBrowser;

sealed record StringPair(string Key, string Value);
