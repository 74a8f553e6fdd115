using UnityEngine;

/// <summary>
/// An object kept in a pool of game objects: Recycle gives it back by deactivating it until the pool
/// hands it out again.
/// </summary>
public class GameObjectPoolItem : MonoBehaviour
{
    public void Recycle()
    {
        gameObject.SetActive(false);
    }
}
