/*
 * A delegate given a resolver plus the metadata and data of both conflicting saved-game versions.
 */
namespace GooglePlayGames.BasicApi.SavedGame {
public delegate void ConflictCallback(
    IConflictResolver resolver, ISavedGameMetadata original,
    byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);
}
