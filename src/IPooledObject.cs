/// <summary>
/// Declares OnObjectSpawn, a single parameterless hook for objects kept in a pool.
/// </summary>
public interface IPooledObject
{
    void OnObjectSpawn();
}
