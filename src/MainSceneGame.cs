/*
 * When the scene starts, plays the assigned player's "stand" animation.
 */
using UnityEngine;

public class MainSceneGame : MonoBehaviour {

    public GameObject player;

    void Start () {
        player.GetComponent<Animation>().Play("stand");
    }
}
