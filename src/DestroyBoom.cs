/*
 * Destroys the parent object, which takes this child with it.
 */
using UnityEngine;

public class DestroyBoom : MonoBehaviour {

    public void AnimDestroy()
    {
        Destroy(gameObject.transform.parent.gameObject);
    }
}
