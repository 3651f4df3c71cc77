// Stand-in for MonkeyCache.FileStore: the cache's application id.
namespace MonkeyCache.FileStore
{
    public static class Barrel
    {
        public static string ApplicationId { get; set; }
    }
}
