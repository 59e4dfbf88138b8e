/*
 * From Start onward, every 10 seconds clones the cloud at x -5 and a random y between camera y -
 * 3.5 and camera y + 3.8.
 */
using UnityEngine;
using System.Collections;

public class SpawnCloud : MonoBehaviour {
	public GameObject cloud;

	IEnumerator Spawn() {
		while (true) {
			Instantiate (cloud, new Vector2 (-5f, Random.Range (Camera.main.transform.position.y - 3.5f, Camera.main.transform.position.y + 3.8f)), Quaternion.identity);
			yield return new WaitForSeconds (10f);
		}
	}

	void Start () {
		StartCoroutine (Spawn ());
	}
}
