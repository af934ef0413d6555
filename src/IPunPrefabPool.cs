using UnityEngine;


/// <summary>
/// Replacement for PUN's prefab cache, which enables you to define how new instances are created and destroyed.
/// </summary>
public interface IPunPrefabPool
{
    /// <summary>
    /// Called to instantiate a new GameObject. 
    /// </summary>
    /// <param name="prefabId"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <returns>The new GameObject or null if no GameObject was created</returns>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

	/// <summary>
    /// Called to destroy a GameObject.
    /// </summary>
    /// <param name="gameObject"></param>
    void Destroy(GameObject gameObject);
}
