namespace GooglePlayGames.BasicApi {
/// <summary>
/// Determines whether or not to use a local cache.
/// </summary>
public enum DataSource {

  /// <summary>
  /// Try the cache, then the network if the cache fails.
  /// </summary>
  ReadCacheOrNetwork,

  /// <summary>
  /// Use the network only.
  /// </summary>
  ReadNetworkOnly
}
}
