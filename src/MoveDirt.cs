/*
 * Runs a round of a vertical runner on the object it is attached to. StartGameAfterAnimation
 * starts the round with two coroutines: one scrolls the camera upward and raises score and speed,
 * the other spawns obstacles above the view. A collision with anything except the bridge, the four
 * dirt pieces or the controller ends the round. That spawns an explosion and a ragdoll, moves the
 * bridge and player below the view and resets speeds. The ragdoll is then watched until it leaves
 * view, the camera scrolls back down to the bridge, and cameraToStart lets ControllerBox accept a
 * new press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MoveDirt : MonoBehaviour {

    /// <summary>
    /// True during a run. Both run coroutines loop on this flag, so clearing it on collision ends
    /// them.
    /// </summary>
    public static bool startGame = false;
    private int Score;
    public GameObject TextShow;
    public GameObject[] obstacle;
    public GameObject bridge;
    public GameObject Boom;
    public GameObject GameCamera;
    public GameObject[] dirt;
    public GameObject ragdollPlayer;
    private GameObject ragdollPlayerInst;
    /// <summary>
    /// Vertical gaps from the bridge to the camera and to the player. They are measured in Start
    /// and used to place things again after a crash.
    /// </summary>
    private float offsetBridgeY;
    private float offsetPlayerY;
    public float speed = 5;
    /// <summary>
    /// Number of scroll-loop iterations per score point.
    /// </summary>
    public int countForScore = 100;
    public GameObject bestScore;
    /// <summary>
    /// True when the camera rests at the bridge and a press may start a new round. It is cleared on
    /// a crash and set again once the camera has scrolled back down.
    /// </summary>
    public static bool cameraToStart = true;
    /// <summary>
    /// Fixed steps spent waiting for the ragdoll to leave view. The wait stops once this passes
    /// 300.
    /// </summary>
    private int countForDownCamera;
    private float speedOriginal;
    public GameObject contr;
    public float TimeToInitObstacle = 3;
    /// <summary>
    /// Rounds finished since the last advert.
    /// </summary>
    private int AdvertCount = 0;
    public GameObject[] Texts;
    public AudioClip soundBoom;
    public AudioClip soundRun;

	/// <summary>
	/// Statics are reset here because static fields keep their values when the scene loads again.
	/// </summary>
	void Awake () {
        startGame = false;
        Score = 0;
        cameraToStart = true;
	}

    private void Start()
    {
        offsetBridgeY = Camera.main.transform.position.y - bridge.transform.position.y;
        offsetPlayerY = GetComponentInParent<Transform>().position.y - bridge.transform.position.y;
        // GetInt returns 0 when no record has been saved yet.
        bestScore.GetComponent<Text>().text = "Best Score " + PlayerPrefs.GetInt("SaveRecord");
        // Kept so that the speed gains of a round can be undone after a crash.
        speedOriginal = speed;

        //реклама
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize("YOUR_GAME_ID", false);
        }
    }

    public void StartGameAfterAnimation()
    {
        GetComponent<Animation>().Play("RunRight");
        // This guard stops a repeated call from starting duplicate coroutines. The run animation
        // still restarts on every call.
        if(startGame == false)
        {
            Score = 0;
            startGame = true;
            StartCoroutine(CoroutineMoveDirt());
            StartCoroutine(CoroutineMoveObstacle());
        }
    }

    IEnumerator CoroutineMoveDirt()
    {
        int t = 0;
        while (startGame)
        {
            // Inside a fixed-update wait, Time.deltaTime is the fixed step, so the camera moves at
            // speed units per second.
            GameCamera.transform.position += new Vector3(0, speed * Time.deltaTime, 0);
            t++;
            // t must go above countForScore. With the default of 100, a point is scored every 101
            // iterations.
            if(t > countForScore)
            {
                t = 0;
                Score++;
                TextShow.GetComponent<Text>().text = "Score " + Score;
                // Each point adds 0.1 to the scroll speed, so after 10 points a speed of 5 becomes
                // 6. Each point also adds 0.02 to four animation speeds and 0.01 to the pitch.
                speed += 0.1f;
                GetComponent<Animation>()["RunRight"].speed += 0.02f;
                GetComponent<Animation>()["RunLeft"].speed += 0.02f;
                GetComponent<Animation>()["JumpToLeft"].speed += 0.02f;
                GetComponent<Animation>()["JumpToRight"].speed += 0.02f;
                GetComponent<AudioSource>().pitch += 0.01f;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator CoroutineMoveObstacle()
    {
        while (startGame)
        {
            // The score band sets the range of obstacle indices. The integer Random.Range excludes
            // its upper bound, so a score below 20 picks 0 to 3 and a score from 60 on picks 9 to
            // 14. The array therefore needs at least 15 entries.
            int number = 0;
            if (Score < 20 && Score >=0)
            {
                number = Random.Range(0, 4);
            }
            if (Score < 40 && Score >= 20)
            {
                number = Random.Range(0, 8);
            }
            if (Score < 50 && Score >= 40)
            {
                number = Random.Range(4, 9);
            }
            if (Score < 60 && Score >= 50)
            {
                number = Random.Range(4, 15);
                
            }
            if (Score >= 60)
            {
                number = Random.Range(9, 15);
            }

            // Half the time the obstacle is mirrored: its x is negated and it is turned 180
            // degrees about y. Either way it spawns ten units above the camera.
            switch (Random.Range(0, 2))
            {
                case 0:
                    Instantiate(obstacle[number], new Vector3(obstacle[number].transform.position.x, Camera.main.transform.position.y + 10, obstacle[number].transform.position.z), obstacle[number].transform.rotation);
                    break;
                case 1:
                    Instantiate(obstacle[number], new Vector3(-obstacle[number].transform.position.x, Camera.main.transform.position.y + 10, obstacle[number].transform.position.z), Quaternion.AngleAxis(180, new Vector3(0, 1, 0)) * obstacle[number].transform.rotation);
                    break;
            }
            // The spawn interval stays fixed; only the index range grows with the score.
            yield return new WaitForSeconds(TimeToInitObstacle);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // Any contact other than the bridge, the four dirt pieces and the controller counts as a
        // crash, so dirt must hold at least four entries.
        if (coll.gameObject != bridge && 
            coll.gameObject != dirt[0] && 
            coll.gameObject != dirt[1] && 
            coll.gameObject != dirt[2] && 
            coll.gameObject != dirt[3] &&
            coll.gameObject != contr)
        {
            if(SoundManager.soundOn)
            {
                GetComponent<AudioSource>().clip = soundBoom;
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().Play();
            }
            // Both run coroutines stop at their next loop check.
            startGame = false;
            Instantiate(Boom, new Vector3(coll.contacts[0].point.x,
                coll.contacts[0].point.y, Boom.transform.position.z), Quaternion.identity);
            // GetComponentInParent searches this object first, so this is its own position.
            ragdollPlayerInst = Instantiate(ragdollPlayer, GetComponentInParent<Transform>().position, ragdollPlayer.transform.rotation);
            // On the left half, every child of the ragdoll is flipped about y. Index 0 is skipped
            // because GetComponentsInChildren lists the root first. The root itself is then turned
            // -90 degrees about z.
            if(gameObject.transform.position.x <= 0)
            {
                for (int i = 1; ragdollPlayerInst.GetComponentsInChildren<Transform>().Length > i; i++)
                {
                    ragdollPlayerInst.GetComponentsInChildren<Transform>()[i].Rotate(new Vector3(0, 180, 0));
                }
                ragdollPlayerInst.transform.Rotate(new Vector3(0, 0, -90));
            }

            // Drops the bridge below the view by 2.3 times the orthographic size beyond its start
            // offset. With a size of 5, it lands 11.5 units further down, which gives the camera a
            // stretch to scroll back.
            bridge.transform.position = new Vector3(
            bridge.transform.position.x,
            Camera.main.transform.position.y - offsetBridgeY - Camera.main.orthographicSize * 2.3f,
            bridge.transform.position.z);
            countForDownCamera = 0;
            StartCoroutine(CoroutineDetectFallRagdoll());
            

            gameObject.transform.rotation = Quaternion.identity;
            // Places the player at x 0 on the moved bridge, keeping the offset measured in Start.
            gameObject.GetComponentInParent<Transform>().position = new Vector3(0,
                    bridge.transform.position.y + offsetPlayerY, gameObject.GetComponentInParent<Transform>().position.z);
            gameObject.GetComponent<Animation>().Play("stand");

            // Blocks a start press until CoroutineMoveCameraToBridge finishes.
            cameraToStart = false;

            if(Score > PlayerPrefs.GetInt("SaveRecord"))
            {
                PlayerPrefs.SetInt("SaveRecord", Score);
                PlayerPrefs.Save();
            }
            bestScore.GetComponent<Text>().text = "Best Score " + PlayerPrefs.GetInt("SaveRecord");

            speed = speedOriginal;
            GetComponent<Animation>()["RunRight"].speed = 1;
            GetComponent<Animation>()["RunLeft"].speed = 1;
            GetComponent<Animation>()["JumpToLeft"].speed = 1;
            GetComponent<Animation>()["JumpToRight"].speed = 1;
            GetComponent<AudioSource>().pitch = 2;
        }
    }

    IEnumerator CoroutineDetectFallRagdoll()
    {
        // Waits while the ragdoll's sprite is in view, for at most 301 fixed steps.
        while (IsVisibleFrom(ragdollPlayerInst.GetComponentInChildren<SpriteRenderer>(), Camera.main) && countForDownCamera <= 300)
        {
            countForDownCamera++;
            yield return new WaitForFixedUpdate();
        }
        // The ragdoll is destroyed here only if it left view in time. Otherwise it stays until the
        // camera coroutine destroys it.
        if(countForDownCamera <= 300)             
        {
            Destroy(ragdollPlayerInst);
        }
        StartCoroutine(CoroutineMoveCameraToBridge());

        // Setting speed to -1 and time to the clip's length plays each text animation backward
        // from its end.
        Texts[0].GetComponent<Animation>()["TextAnimationDown"].speed = -1;
        Texts[0].GetComponent<Animation>()["TextAnimationDown"].time = Texts[0].GetComponent<Animation>()["TextAnimationDown"].length;
        Texts[0].GetComponent<Animation>().Play("TextAnimationDown");

        Texts[1].GetComponent<Animation>()["TextAnimationDown"].speed = -1;
        Texts[1].GetComponent<Animation>()["TextAnimationDown"].time = Texts[1].GetComponent<Animation>()["TextAnimationDown"].length;
        Texts[1].GetComponent<Animation>().Play("TextAnimationDown");

        Texts[2].GetComponent<Animation>()["SoundAnimation"].speed = -1;
        Texts[2].GetComponent<Animation>()["SoundAnimation"].time = Texts[2].GetComponent<Animation>()["SoundAnimation"].length;
        Texts[2].GetComponent<Animation>().Play("SoundAnimation");
        yield return new WaitForFixedUpdate();
    }

    IEnumerator CoroutineMoveCameraToBridge()
    {
        // Scrolls down at the reset speed until the camera is back at its start offset above the
        // bridge.
        while(bridge.transform.position.y + offsetBridgeY < Camera.main.transform.position.y)
        {
            Camera.main.transform.position += new Vector3(0, -speed * Time.deltaTime, 0);
            yield return new WaitForFixedUpdate();
        }
        cameraToStart = true;
        Destroy(ragdollPlayerInst);

        AdvertCount++;
        // The advert waits for the fifth round and for an ad to be ready. If none is ready, the
        // count keeps growing. The sound setting chooses the placement.
        if(Advertisement.IsReady() && AdvertCount >= 5)
        {
            AdvertCount = 0;
            if(SoundManager.soundOn == true)
            {
                Advertisement.Show("video");
            }else
            {
                Advertisement.Show("videoNoSound");
            }
            
        }
    }

    /// <summary>
    /// Tests whether the renderer's bounding box meets the camera's frustum planes. It ignores
    /// whether other objects hide it.
    /// </summary>
    private bool IsVisibleFrom(Renderer renderer, Camera camera)
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
    }

}
