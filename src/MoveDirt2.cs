/*
 * While the run is active, pins the player's height to a fixed offset from the main camera and
 * leapfrogs two pairs of dirt objects upward so ground keeps appearing; otherwise it leapfrogs
 * them downward. A piece moves only after its renderer bounds leave the camera frustum, and only
 * if it trails its partner, so each pair alternates in steps of 12 units.
 */
using UnityEngine;

public class MoveDirt2 : MonoBehaviour {
	public GameObject dirtRight1, dirtRight2, dirtLeft1, dirtLeft2;
	public GameObject player, ragdollPlayer;
	/// <summary>
	/// Camera y minus player y, captured once in Start; e.g. camera at 5 and player at 2 gives 3,
	/// so the player is later held at camera y - 3.
	/// </summary>
	float playerOffsetY;

	/// <summary>
	/// Tests the renderer's world bounds against the camera's six frustum planes; a box partly
	/// inside counts as visible, and occlusion is not considered.
	/// </summary>
	bool IsVisibleFrom (Renderer renderer , Camera camera) {
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
	}
	
	void Start () {
		playerOffsetY = Camera.main.transform.position.y - player.transform.position.y;
	}
	
	void Update () {
		// The run counts as active when the shared MoveDirt.startGame flag is set or the player's
		// child animation is playing startRun2.
		if (MoveDirt.startGame || player.GetComponentInChildren<Animation>().IsPlaying ("startRun2") == true)
			player.transform.position = new Vector3 (player.transform.position.x, Camera.main.transform.position.y - playerOffsetY, player.transform.position.z);
		if (MoveDirt.startGame || player.GetComponentInChildren<Animation>().IsPlaying ("startRun2") == true) {
			if (IsVisibleFrom (dirtRight1.GetComponent<Renderer>(), Camera.main) == false) {
				// Example: right1 at y 0 and right2 at y 12; once right1 is off-screen and lower,
				// it moves to 24, and later right2 moves to 36.
				if (dirtRight1.transform.position.y < dirtRight2.transform.position.y)
					dirtRight1.transform.position = new Vector3 (dirtRight1.transform.position.x, dirtRight2.transform.position.y + 12f, dirtRight1.transform.position.z);
			}
			if (IsVisibleFrom (dirtRight2.GetComponent<Renderer>(), Camera.main) == false) {
				if (dirtRight1.transform.position.y > dirtRight2.transform.position.y)
					dirtRight2.transform.position = new Vector3 (dirtRight2.transform.position.x, dirtRight1.transform.position.y + 12f, dirtRight2.transform.position.z);
			}
			if (IsVisibleFrom (dirtLeft1.GetComponent<Renderer>(), Camera.main) == false) {
				if (dirtLeft1.transform.position.y < dirtLeft2.transform.position.y)
					dirtLeft1.transform.position = new Vector3 (dirtLeft1.transform.position.x, dirtLeft2.transform.position.y + 12f, dirtLeft1.transform.position.z);
			}
			if (IsVisibleFrom (dirtLeft2.GetComponent<Renderer>(), Camera.main) == false) {
				if (dirtLeft1.transform.position.y > dirtLeft2.transform.position.y)
					dirtLeft2.transform.position = new Vector3 (dirtLeft2.transform.position.x, dirtLeft1.transform.position.y + 12f, dirtLeft2.transform.position.z);
			}
		} else {
			// Mirror case: the off-screen piece that is higher moves to 12 below its partner.
			if (IsVisibleFrom (dirtRight1.GetComponent<Renderer>(), Camera.main) == false) {
				if (dirtRight1.transform.position.y > dirtRight2.transform.position.y)
					dirtRight1.transform.position = new Vector3 (dirtRight1.transform.position.x, dirtRight2.transform.position.y - 12f, dirtRight1.transform.position.z);
			}
			if (IsVisibleFrom (dirtRight2.GetComponent<Renderer>(), Camera.main) == false) {
				if (dirtRight1.transform.position.y < dirtRight2.transform.position.y)
					dirtRight2.transform.position = new Vector3 (dirtRight2.transform.position.x, dirtRight1.transform.position.y - 12f, dirtRight2.transform.position.z);
			}
			if (IsVisibleFrom (dirtLeft1.GetComponent<Renderer>(), Camera.main) == false) {
				if (dirtLeft1.transform.position.y > dirtLeft2.transform.position.y)
					dirtLeft1.transform.position = new Vector3 (dirtLeft1.transform.position.x, dirtLeft2.transform.position.y - 12f, dirtLeft1.transform.position.z);
			}
			if (IsVisibleFrom (dirtLeft2.GetComponent<Renderer>(), Camera.main) == false) {
				if (dirtLeft1.transform.position.y < dirtLeft2.transform.position.y)
					dirtLeft2.transform.position = new Vector3 (dirtLeft2.transform.position.x, dirtLeft1.transform.position.y - 12f, dirtLeft2.transform.position.z);
			}
		}
	}
}
