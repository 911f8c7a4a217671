/*
 * Handles the sticky power-up on the paddle graphic. While sticky, a ball in play that hits the
 * paddle above GM's minimum height sticks to it. Picking up the power-up again restarts the timer.
 * When the timer ends, the splash shrinks away and GM releases all balls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PaddleGraphic : MonoBehaviour
{
    bool sticky = false;
    public GameObject splash;
    Vector3 defaultSplashScale;
    Coroutine removeSticky;
    public AudioClip stick;
    // Use this for initialization
    void Awake()
    {
        splash = GetComponentInChildren<SpriteRenderer>(true).gameObject;
        defaultSplashScale = splash.transform.localScale;
    }
    void OnCollisionExit(Collision collisionInfo)
    {
        if (collisionInfo.gameObject.tag == "Ball" || collisionInfo.gameObject.tag == "CagedBall" || collisionInfo.gameObject.tag == "FireBall")
        {
            // All three ball tags need a Ball component, or this line throws.
            collisionInfo.gameObject.GetComponent<Ball>().paddle_hit = true;
        }
    }
    void OnCollisionEnter(Collision collisionInfo)
    {

        Ball ball = collisionInfo.gameObject.GetComponent<Ball>();
        // Only the plain "Ball" tag can stick; caged balls and fireballs bounce off.
        if (collisionInfo.gameObject.tag == "Ball" && ball.ballInPlay)
        {
            if (sticky)
            {
                // Balls below the height threshold and balls already idling on the paddle are not
                // stuck again.
                if (ball.transform.position.y > GM.instance.minBallPosYForHit && !ball.stickIdle)
                {

                    ball.Stick();
                    SoundManager.instance.RandomizeSfx(null, stick);
                }
            }
        }
    }

    public void Stick()
    {
        if(removeSticky != null)
            StopCoroutine(removeSticky);
        
        removeSticky = StartCoroutine("StickyRemoverRoutine");

        // The splash pops in only when stickiness was off, so a repeat pickup just extends the
        // timer.
        if(!sticky)
        {            
            splash.transform.localScale = Vector3.zero;
            splash.SetActive(true);        
            splash.transform.DOScale(defaultSplashScale, .5f);
        }
        sticky = true;
    }

    IEnumerator StickyRemoverRoutine()
    {
        yield return new WaitForSeconds(GM.instance.powerupLength);
        sticky = false;
        splash.transform.DOScale(Vector3.zero, .5f);
        removeSticky = null;
        GM.instance.ShotAllBalls();
    }
}
