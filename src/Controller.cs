/*
 * Each frame, moves the assigned object to the main camera's height and keeps its x and z.
 */
using UnityEngine;

public class Controller : MonoBehaviour {

    public GameObject ControllerLeft;
    // Update is called once per frame
    void Update ()
    {
        ControllerLeft.transform.position = new Vector3(ControllerLeft.transform.position.x, Camera.main.transform.position.y, ControllerLeft.transform.position.z);
	}
}
