/*
 * Turns pointer input on this element into player actions, using the static flags in MoveDirt. A
 * press starts a round only when no run is active and the camera has returned to the start. It
 * then resets the facing flag, plays the start animation and shows a zero score. During a run, the
 * start of each drag jumps the player in the drag's horizontal direction, but only if that is the
 * other side. The jump sound plays when sound is on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ControllerBox : MonoBehaviour, IDragHandler, IBeginDragHandler, IPointerDownHandler {

    public GameObject player;
    public GameObject score;
    public AudioClip soundJump;
    /// <summary>
    /// True while the player is on the left side. OnBeginDrag reads it to ignore a drag toward the
    /// side the player is already on.
    /// </summary>
    public static bool DirectionLeft = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        if(MoveDirt.startGame == false && MoveDirt.cameraToStart == true)
        {
            DirectionLeft = false;
            player.GetComponent<Animation>().Play("startRun2");
            score.GetComponent<Text>().text = "Score 0";
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(MoveDirt.startGame == true)
        {
            if(eventData.delta.x > 0 && DirectionLeft == true)
            {
                player.GetComponent<Animation>().Play("JumpToRight");

                if(SoundManager.soundOn)
                {
                    player.GetComponent<AudioSource>().Stop();
                    player.GetComponent<AudioSource>().loop = false;
                    player.GetComponent<AudioSource>().clip = soundJump;
                    player.GetComponent<AudioSource>().Play();
                }
                DirectionLeft = false;
            }else if(eventData.delta.x <= 0 && DirectionLeft == false)
            {
                player.GetComponent<Animation>().Play("JumpToLeft");

                if (SoundManager.soundOn)
                {
                    player.GetComponent<AudioSource>().Stop();
                    player.GetComponent<AudioSource>().loop = false;
                    player.GetComponent<AudioSource>().clip = soundJump;
                    player.GetComponent<AudioSource>().Play();
                }
                DirectionLeft = true;
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        
    }
}
