using System.Collections.Concurrent;

namespace VaultExplorer.Common.Managers.FolderCache
{
    /// <summary>
    /// Folder cache states kept per search service token.
    /// </summary>
    public static class FoldersCacheStateManager
    {
        private static readonly ConcurrentDictionary<string, object> States = new ConcurrentDictionary<string, object>();

        public static void RemoveState(string token)
        {
            States.TryRemove(token, out _);
        }
    }
}
