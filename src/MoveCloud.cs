/*
 * Drifts a cloud rightward, keeping it level with the main camera's height, and destroys it once x
 * exceeds 5.
 */
using UnityEngine;

public class MoveCloud : MonoBehaviour {
	float offsetY;
	public float speed=5;
	void Start () {
		this.transform.Translate(new Vector3(0,0,10));
		offsetY = this.transform.position.y - Camera.main.transform.position.y;
	}
	void Update () {
		// Reapplies the vertical gap recorded at start each frame, so the cloud follows the
		// camera's height.
		transform.position = new Vector3(this.transform.position.x, Camera.main.transform.position.y + offsetY, this.transform.position.z);
		if(this.transform.position.x > 5)
			Destroy(this.gameObject);
		this.transform.Translate(new Vector3(speed * Time.deltaTime,0,0));
	}
}
