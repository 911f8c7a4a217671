/*
 * Drives one breakout ball through its life. The ball is held on the paddle, launched by a quick
 * mouse tap, aimed off the paddle by where it lands, and kept at the shared speed each physics
 * step. It ends by going back to a pool or being destroyed. Its entry in gm.balls is kept by
 * OnEnable, OnDisable and the loss paths, and IsThereMagicBall and DestroyAllBalls read that
 * shared list. A caged ball joins play only when the paddle hits it, a timed fire ball sets bricks
 * alight, and nine kills between paddle hits make a magic ball that spawns extra balls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Ball : MonoBehaviour {

    public bool FireBall;

    [HideInInspector]
    public bool stickIdle = true;

    private Rigidbody rb;
    /// <summary>
    /// False while the ball sits on the paddle; Shot sets it, ResetBall clears it, and most
    /// collision and trigger handling checks it.
    /// </summary>
    public bool ballInPlay;
    public AudioClip[] hitClips;
    public AudioClip killClip;
    /// <summary>
    /// Only cleared in this class; FixedUpdate treats a true value as a paddle bounce and resets
    /// the kill streak.
    /// </summary>
    public bool paddle_hit;
    private AudioSource aud;
    public GameObject explossion;
    public GameObject endLevelExplosion;

    public float ballInitialVelocity = 600f;

    private Paddle paddle;

    [Header("Caged Ball Settings")]
    public bool cagedBall;
    public AudioClip cagedFreeClip;
    public GameObject livingEffectPref;

    [Header("Magic Ball Settings")]
    public GameObject tarialParticle;
    private ParticleSystem tarial;
    /// <summary>
    /// Kills since the last paddle bounce; it sets the trail length, the kill popup and the magic
    /// threshold of 9.
    /// </summary>
    int bricksKilles;

    public Material magicBallMat;
    public Material defultMat;
    public AudioClip magicClip;
    public AudioClip magicEndClip;

    public bool Magic;

    /// <summary>
    /// Vertical speed below which FixedUpdate boosts the y component.
    /// </summary>
    public float minVelocity = 3f;
    private float minVelX = 1.5f;
    private bool mouseDown;
    // A press or release shows for one frame, and a frame may pass with no physics step, so Update
    // keeps them for the next FixedUpdate.
    private bool pressed, released;

    private SoundManager sm;
    private GM gm;

    private bool ended;

    Coroutine velIdelRemoverRoutine;
    Coroutine MouseDownRemoverRoutine;

    [Header("FireBall Settings")]
    public AudioClip fireClip;

    [Header("CaedFireBall Settings")]
    public ParticleSystem fireEffectArround;

    public bool dependOn;

    [Header("Debugging ball settings")]
    public bool debug;
    private bool validInput;
    /// <summary>
    /// Trail lifetime with no kills; the streak lengthens it and ResetMagicBall restores it.
    /// </summary>
    private float defaultTarialLifetime = 0.3f;

    Coroutine fireBallKillerRoutine;
    bool endlessFireball;

    private void Awake()
    {
        aud = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();
        tarial = tarialParticle.GetComponent<ParticleSystem>();
    }

    // Use this for initialization
    void Start () {
        sm = SoundManager.instance;
        // A free fire ball starts its sound and a countdown to its death, while a caged fire ball
        // keeps its flame off until it is freed.
        if (FireBall && !cagedBall)
        {
            sm.RandomizeSfx(aud, fireClip);

            fireBallKillerRoutine = StartCoroutine("FireBallDeathRoutine");
        }
        else if (FireBall)
        {
            fireEffectArround.Stop();
        }

        // gm is cached in OnEnable, which runs before Start, so it is already set here.
        paddle = gm.paddle;
        if (cagedBall)
        {
            // A caged ball is launched at once and floats in the field; OnEnable left it out of
            // gm.balls.
            RandomShot();
        }
    }

    void Update () {
        pressed |= Input.GetMouseButtonDown(0);
        released |= Input.GetMouseButtonUp(0);
    }

    void FixedUpdate () {
        if (gm.Quit)
        {
            rb.velocity = Vector3.zero;
            return;
        }

        float ballSpeed = gm.ballSpeed;
        // Copies and then clears the latched flags, so each press or release is handled in exactly
        // one physics step.
        bool down = pressed, up = released;
        pressed = released = false;
        if (down)
        {
            // mouseDown stays true for 0.1 s after the latest press, and each new press restarts
            // that timer.
            mouseDown = true;
            if (MouseDownRemoverRoutine != null)
            {
                StopCoroutine(MouseDownRemoverRoutine);
            }
            MouseDownRemoverRoutine = StartCoroutine("KillMouseDownRoutine");
        }

        // Launch needs a release while mouseDown is still true, within 0.1 s of a press, so only a
        // quick tap fires the held ball. A zero vector leaves the velocity alone for PaddleShot to
        // set.
        if (up && !ballInPlay && mouseDown)
        {
            Shot(Vector2.zero);
            PaddleShot();
            StartCoroutine("StickIdleKiller");
        }
        else if (paddle_hit && ballInPlay)
        {
            // Paddle contacts below minBallPosYForHit are ignored and paddle_hit stays set; until
            // it is cleared, the speed branch below is not reached.
            if (transform.position.y > gm.minBallPosYForHit)
            {
                PaddleShot();
                paddle_hit = false;
                ResetKills();

                // Freeing a caged ball adds it to gm.balls and shows a short effect. It then takes
                // the Ball tag, or, for a fire ball, the FireBall tag and layer with its flame
                // started.
                if (cagedBall)
                {
                    cagedBall = false;
                    gm.balls.Add(this);
                    GameObject go = Instantiate(livingEffectPref, transform.position, livingEffectPref.transform.rotation);
                    Destroy(go, 4f);
                    if (!FireBall)
                    {
                        gameObject.tag = "Ball";
                        sm.RandomizeSfx(aud, cagedFreeClip);
                    }
                    else
                    {
                        sm.RandomizeSfx(aud, fireClip);
                        gameObject.tag = "FireBall";
                        gameObject.layer = LayerMask.NameToLayer("FireBall");

                        fireEffectArround.Play();
                    }
                }
            }
        }
        else if (ballInPlay)
        {
            
            // Rescales to the shared speed, and the Vector2 conversion drops z. At speed 10, (9.8,
            // 2.0) has |y| < 3, so y becomes 2.4. With no collision the next step renormalizes
            // this to about (9.71, 2.38) and boosts y again, so the angle steepens until |y|
            // reaches minVelocity.
            Vector2 velocity = rb.velocity.normalized * gm.ballSpeed;
            if (Mathf.Abs(velocity.y) < minVelocity)
            {
                velocity.y *= 1.2f;
            }

            // A near-vertical path gets the same boost on x, so x 0.4 becomes 0.6.
            if(Mathf.Abs(velocity.x) < 0.7f)
            {
                velocity.x *= 1.5f;
            }
            

            rb.velocity = velocity;
        }

        if (debug)
        {
            Debug.Log(rb.velocity.normalized);
        }

        // The ended flag lets this run once per ball, and caged balls are left out.
        if (gm.levelEnded && !ended && !cagedBall)
        {
            EndBall();
        }
    }

    /// <summary>
    /// Signed landing offset divided by twice the paddle width. A ball half a width right of centre
    /// gives 0.25, and a centred ball gives 0.
    /// </summary>
    float HitFactor(Vector3 ballPos, Vector3 paddlePos, float paddleWidth)
    {
        float offset = ballPos.x - paddlePos.x;
        
        return offset / (paddleWidth * 2f);
    }

    /// <summary>
    /// Makes the ball kinematic with zero velocity and parents it to the paddle, so it moves with
    /// the paddle until Shot unparents it.
    /// </summary>
    public void Stick()
    {
        ResetBall();
        transform.parent = paddle.gameObject.transform;
        stickIdle = true;
    }

    private void ResetBall()
    {
        rb.velocity = Vector3.zero;
        ballInPlay = false;
        tarialParticle.SetActive(false);
        rb.isKinematic = true;
        ResetKills();
    }

    public void PaddleShot()
    {
        float x = HitFactor(transform.position, paddle.transform.position, paddle.paddleGraphic.GetComponent<BoxCollider>().bounds.size.x);

        // With x = 0.25 the direction is (0.5, 1) normalized, about 27 degrees off vertical; a
        // centred hit goes straight up.
        Vector3 velocity = new Vector3(x * 2f, 1f, 0f).normalized * gm.ballSpeed;

        rb.velocity = velocity;
    }

    public void Shot(Vector2 dir)
    {
        transform.parent = null;
        ballInPlay = true;
        tarialParticle.SetActive(true);
        rb.isKinematic = false;

        if(dir != Vector2.zero)
        {
            rb.velocity = dir;
        }
        stickIdle = false;
    }

    public void RandomShot()
    {
        // Int Range excludes the upper bound, so each component is 1 to 7, for example (3, 5), and
        // the ball always leaves with positive x and y. FixedUpdate then rescales it.
        Shot(new Vector2(Random.Range(1, 8), Random.Range(1, 8)));
    }

    /// <summary>
    /// Counts the ball as lost and costs a life, and a dependOn fire ball ends the game. hitClips
    /// needs at least three entries.
    /// </summary>
    public void FireMe()
    {
        GameObject go = gm.fireParticleBool.GetObject();
        go.transform.position = transform.position;

        sm.PlaySingle(hitClips[2]);

        gm.balls.Remove(this);
        gm.LoseLife();
        gm.lostBalls++;
        if (dependOn && FireBall)
        {
            gm.GameOver();
        }
        ReturnToPool();
    }

    public void EndBall()
    {
        ended = true;
        StartCoroutine("BallEndRoutine");
    }

    public void BrickKilledByMe()
    {
        // Fire balls build no streak, and no ball does while any ball in gm.balls is magic, this
        // one included.
        if (FireBall || IsThereMagicBall())
        {
            return;
        }

        bricksKilles++;

        ParticleSystem.MainModule main = tarial.main;
        // The trail grows with the streak: 4 kills give 4 × 0.05 + 0.3 = 0.5 s.
        main.startLifetime = (bricksKilles * 0.05f) + defaultTarialLifetime;

        if (bricksKilles > 1)
        {
            Transition.instance.ShowKill(bricksKilles);
            sm.RandomizeSfx(aud, killClip);
        }

        // The ninth kill turns this ball magic, with a blue trail and its light on.
        if (bricksKilles >= 9)
        {
            if (!IsThereMagicBall())
            {
                GetComponent<Renderer>().material = magicBallMat;
                main.startColor = new Color(0, 0.3f, 1);
                Magic = true;
                StartCoroutine("MagicBallRoutine");

                sm.RandomizeSfx(aud, magicClip);
                GetComponent<Light>().enabled = true;
            }
            else
            {
                ResetKills();
            }
        }
    }

    void ResetKills()
    {
        // Sets the count to -1 so the increment inside BrickKilledByMe lands on 0 and the trail
        // returns to its default. If that call returns early, the count stays at -1 until the next
        // counted kill.
        bricksKilles = -1;
        BrickKilledByMe();
    }

    bool IsThereMagicBall()
    {
        // Only gm.balls is scanned, so caged balls are never counted.
        foreach (Ball b in gm.balls)
        {
            if (b.Magic)
            {
                return true;
            }
        }
        return false;
    }

    public void EndlessFireBall()
    {
        if(fireBallKillerRoutine != null)
        {
            StopCoroutine(fireBallKillerRoutine);
        }
        // FireBallDeathRoutine checks this flag again when its timer ends.
        endlessFireball = true;
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        // Bricks play their own sound.
        if (collisionInfo.gameObject.tag != "Brick" && ballInPlay && !cagedBall)
        {
            sm.RandomizeSfx(null, hitClips[0]);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Death" && ballInPlay)
        {
            if (!FireBall)
            {
                Instantiate(explossion, transform.position, explossion.transform.rotation);
                sm.PlaySingle(hitClips[1]);
                gm.balls.Remove(this);

                gm.LoseLife();
                gm.lostBalls++;
                ReturnToPool();

            } else
            {
                FireMe();
            }
            
        } 
        else if (other.tag == "Brick" && gm.bricks.Count == 1)
        {
            Bricks b = other.GetComponent<Bricks>();
            if(b == null)
            {
                return;
            }
            // If level has an unbreackable bricks dont slow down the ball
            if (!b.breakable)
            {
                return;
            }
            if (b.iron || b.rounded)
            {
                if ((b.iron && b.strength == 1) || (b.rounded && b.strength == 1))
                {
                    gm.SlowMotion(this);
                } 
            } else
            {
                gm.SlowMotion(this);
            }
        }
        else if(other.tag == "FireMe" && FireBall && !cagedBall)
        {
            // The fire trigger may sit on a child, so the lookup walks up the parents, trying
            // breakable bricks before unbreakable ones.
            Bricks b = other.gameObject.GetComponentInParent<Bricks>();
            if (b != null)
            {
                b.Fire();
            }
            else
            {
                BrickNoneBreakable bc = other.gameObject.GetComponentInParent<BrickNoneBreakable>();
                if (bc != null)
                {
                    bc.FireBrick(true);
                }
            }
        }
        else if (other.tag == "Ball" && FireBall && ballInPlay && !cagedBall)
        {

            // Drops its collider so it triggers nothing more, then hands its velocity to a pooled
            // normal ball. FireMe then removes this ball, which also costs a life.
            Destroy(GetComponent<SphereCollider>());
            GameObject go = gm.ballBool.GetObject();
            go.transform.position = transform.position;
            go.GetComponent<Ball>().Shot(rb.velocity);
            FireMe();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Brick" && gm.bricks.Count == 1)
        {
            gm.EndSlowMotion(true);
        } 
    }

    void ReturnToPool()
    {
        // Stops every coroutine first, so MagicBallRoutine and the fire timer cannot act on a
        // pooled or destroyed ball.
        StopAllCoroutines();

        if (Magic)
        {
            ResetMagicBall();
            Magic = false;
            DestroyAllBalls();
        }

        ResetBall();


        PooledObject po = GetComponent<PooledObject>();

        // Fire balls and balls without PooledObject are destroyed instead of pooled.
        if (po != null && !FireBall)
        {
            po.pool.ReturnObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void ResetMagicBall()
    {
        var tarial = tarialParticle.GetComponent<ParticleSystem>().main;
        GetComponent<Renderer>().material = defultMat;
        tarial.startColor = Color.white;
        GetComponent<Light>().enabled = false;

        tarial.startLifetime = defaultTarialLifetime;
    }

    void DestroyAllBalls()
    {
        // Iterates a copy because FireMe removes balls from gm.balls, and changing a List during
        // foreach throws.
        foreach (Ball b in gm.balls.ToArray())
        {
            if(b != this)
            {
                b.FireMe();
                
            }
        }
    }

    IEnumerator MagicBallRoutine()
    {
        int counter = 0;
        // Counter values 0, 6, 12, 18 and 24 pass and 30 fails, so five balls spawn six seconds
        // apart.
        while (counter + 2 < 31)
        {
            Ball go = gm.ballBool.GetObject().GetComponent<Ball>();
            go.gameObject.transform.position = transform.position;
            go.RandomShot();
            yield return new WaitForSeconds(6f);
            counter += 6;

        }
        yield return new WaitForSeconds(1f);

        sm.RandomizeSfx(GetComponent<AudioSource>(), magicEndClip);
        ResetMagicBall();
        bricksKilles = 0;
        DestroyAllBalls();
        // Magic stays set for three more seconds, so no new streak or magic ball can start in that
        // window.
        yield return new WaitForSeconds(3f);
        Magic = false;
    }

    IEnumerator StickIdleKiller()
    {
        yield return new WaitForSeconds(1f);
        stickIdle = false;
    }

    IEnumerator KillMouseDownRoutine()
    {
        yield return new WaitForSeconds(0.1f);
        mouseDown = false;
        // Clearing the handle tells FixedUpdate that no timer is running.
        MouseDownRemoverRoutine = null;
    }

    IEnumerator FireBallDeathRoutine()
    {
        yield return new WaitForSeconds(gm.powerupLength * 1.5f);
        if (!endlessFireball)
        {
            FireMe();
        }
    }

    IEnumerator BallEndRoutine()
    {
        // A random delay staggers the explosions when several balls end together.
        yield return new WaitForSeconds(Random.Range(0.2f, 1f));
        Instantiate(endLevelExplosion, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }

    private void OnEnable()
    {
        // OnEnable runs again each time a pooled ball is reused, so each enabled non-caged ball
        // registers itself.
        if(gm == null)
        {
            gm = GM.instance;
        }

        if (!cagedBall && gm != null)
        {
            gm.balls.Add(this);
        }
    }

    private void OnDisable()
    {
        // The Contains check makes removal harmless after a loss path has already removed the
        // ball.
        if (gm != null && gm.balls.Contains(this))
        {
            gm.balls.Remove(this);
        }
    }
}
