using System;

namespace VaultExplorer.Datalayer.Services.ItemsCache
{
    /// <summary>
    /// Names one cached search; two tokens with the same value are the same.
    /// </summary>
    public sealed class CacheToken : IEquatable<CacheToken>
    {
        public CacheToken(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool Equals(CacheToken other)
        {
            return other != null && string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CacheToken);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : StringComparer.Ordinal.GetHashCode(Value);
        }
    }
}
