/*
 * Moves the paddle sideways by dragging. On press it records the pointer and paddle positions. On
 * each held frame it sets the paddle to the recorded position plus the negated world-space drag
 * delta, clamped between the walls at a fixed height. The grow and shrink power-ups tween the
 * graphic's width. While a tween runs, the clamp limit is recomputed and reapplied every frame,
 * and a timer returns the width to its original value after the power-up length.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Paddle : MonoBehaviour {

    public float speed = 100.0f;
    private float z = 0.0f;
    private float ypos;
    private float max_position_x = 0;

    private bool moveToTarget = false;

    private Vector3 
        target_position,
        hit_position = Vector3.zero,
        current_position = Vector3.zero,
        camera_position = Vector3.zero;

    public Vector3 ballLocalPos;

    public GameObject wallRight;

    bool allowMove = true;

    public GameObject paddleGraphic;
    public bool animating = false;
    float mainScaleX = 0;

    Coroutine sizeRoutine;
    Coroutine animatingRoutine;

    public AudioClip growClip, shrinkClip;
    // Use this for initialization
    void Awake ()
    {
        paddleGraphic = GetComponentInChildren<BoxCollider>().gameObject;
        // Read in Awake, so a Ball must exist in the scene when the paddle wakes.
        ballLocalPos = FindObjectOfType<Ball>().transform.localPosition;    

        mainScaleX = paddleGraphic.transform.localScale.x;

        GetMaxPosX();
        ypos = transform.position.y;
	}
	
	// Update is called once per frame

	void Update () {

        if (Input.GetMouseButtonDown(0))
        {           
            // The press fixes the drag anchor; later frames are measured from this point, not from
            // the previous frame.
            hit_position = Input.mousePosition;
            camera_position = transform.position;
        }

        // Dragging stops while allowMove is false or once the level has ended.
        if (Input.GetMouseButton(0) && allowMove && !GM.instance.levelEnded)
        {
            current_position = Input.mousePosition;            
            LeftMouseDrag();            
            moveToTarget = true;
        }

        if (moveToTarget)
        {
            transform.position = target_position;

            if (transform.position == target_position)            
                moveToTarget = false;
        }
    }

    void LeftMouseDrag()
    {
        // Both points get the same z, so the depth cancels out in the world-space difference.
        current_position.z = hit_position.z = -10f;

        // Get direction of movement.  (Note: Don't normalize, the magnitude of change is going to be Vector3.Distance(current_position-hit_position)
        // anyways.  
        Vector3 position_change = Camera.main.ScreenToWorldPoint(current_position) - Camera.main.ScreenToWorldPoint(hit_position);

        position_change *= -1f;

        target_position = camera_position + position_change;
        // The clamp is symmetric about x = 0. Example: a wall at x 5 with half-width 0.5 and a
        // paddle half-width of 1 gives a range from -3.5 to 3.5.
        target_position.x = Mathf.Clamp(target_position.x, -max_position_x, max_position_x);
        target_position.y = ypos;
    }

    public void ResetScale()
    {
        ChangeWidth(mainScaleX);
        // The tween has only just started, so this compares the old width with the original. A
        // wider paddle plays the shrink sound and a narrower one plays the grow sound.
        if(paddleGraphic.transform.localScale.x > mainScaleX)        
            SoundManager.instance.PlaySingle(shrinkClip);        
        else if(paddleGraphic.transform.localScale.x < mainScaleX)        
            SoundManager.instance.PlaySingle(growClip);            
    }

    public void Grow()
    {
        // Sets an absolute width of 3, not a multiple of the current width. Restarting the timer
        // makes a repeat pickup extend the effect instead of stacking it.
        ChangeWidth(3f);

        if(sizeRoutine != null)
            StopCoroutine(sizeRoutine);

        sizeRoutine = StartCoroutine("ResetSizeRoutine");
    }

    public void Shrink()
    {
        ChangeWidth(1f);

        if(sizeRoutine != null)
            StopCoroutine(sizeRoutine);

        sizeRoutine = StartCoroutine("ResetSizeRoutine");

    }

    public void ChangeWidth(float x)
    {
        animating = true;
        
        paddleGraphic.transform.DOScaleX(x, .3f);
        StartCoroutine("GetMaxXRoutine");
    }

    void GetMaxPosX()
    {
        // Uses the graphic's current collider bounds, which change during a width tween; this is
        // why GetMaxXRoutine calls it every frame.
        max_position_x =
                (wallRight.transform.position.x -
                wallRight.GetComponent<BoxCollider>().bounds.extents.x -
                paddleGraphic.GetComponent<BoxCollider>().bounds.extents.x);
    }

    IEnumerator GetMaxXRoutine()
    {
        // 0.31 s outlasts the 0.3 s tween, so the last pass sees the final width; a new change
        // restarts the timer so that it outlasts the new tween.
        if(animatingRoutine != null)
            StopCoroutine(animatingRoutine);
        animatingRoutine = StartCoroutine(ChangeAnimatingAfter(.31f));
        while(animating)
        {
            GetMaxPosX();
            Vector3 pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, -max_position_x, max_position_x);
            pos.y = ypos;
            transform.position = pos;
            yield return null;
        }
    }

    IEnumerator ChangeAnimatingAfter(float time)
    {
        yield return new WaitForSeconds(time);
        animating = false;
    }

    IEnumerator ResetSizeRoutine()
    {
        // After the power-up length set on GM, the paddle tweens back to its original width.
        yield return new WaitForSeconds(GM.instance.powerupLength);
        ResetScale();
        sizeRoutine = null;
    }


}
