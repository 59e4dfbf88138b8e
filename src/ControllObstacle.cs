/*
 * Removes an obstacle once it is seven units below the main camera. While no run is active, it
 * also removes the obstacle as soon as its sprite leaves the camera's view.
 */
using UnityEngine;

public class ControllObstacle : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        if (transform.position.y < Camera.main.transform.position.y - 7)
        {
            Destroy(gameObject);
        }
        if(!MoveDirt.startGame && !IsVisibleFrom(gameObject.GetComponent<SpriteRenderer>(), Camera.main))
        {
            Destroy(gameObject);
        }
    }

    private bool IsVisibleFrom(Renderer renderer, Camera camera)
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
    }
}
