/// <summary>
/// Contract for keyed records: GetKey returns a key of type K, and Init is a parameterless setup
/// hook.
/// </summary>
public interface ITemplate<K>
{
    K GetKey();
    void Init();
}
