/*
 * Controls a falling power-up pickup. Setup looks up the matching configuration in GM by type,
 * shows the right graphic, and plays the spawn sound. The pickup moves down every frame unless GM
 * has quit. When the level ends, it leaves a fire effect and is destroyed. On touching the paddle
 * it adds score, applies its effect, plays its clip, and returns to its pool. A "Death" trigger
 * only returns it to the pool. OnEnable and OnDisable keep GM's count of active power-ups in step.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class Powerup
{
    public string name;
    public PowerupType myType;
    public AudioClip clip;
    public Sprite sprite;
}

public class PowerupController : MonoBehaviour
{
    public AudioClip spawnClip;
    public PowerupType myType;
    /// <summary>
    /// Set by Setup; the pickup sound reads its clip, so Setup must run before the paddle is
    /// touched.
    /// </summary>
    Powerup me;
    public SpriteRenderer graphic;
    AudioSource aud;
    Paddle paddle;

    public GameObject fireBallPref;
    GM gm;
    GameObject stickyGraphic;
    public float speed = 1f;
    // Use this for initialization
    void Awake()
    {
        aud = GetComponent<AudioSource>();
        stickyGraphic = GetComponentInChildren<Animator>(true).gameObject;
    }
    void Start()
    {
        gm = GM.instance;
        paddle = gm.paddle;
    }

    public void Setup()
    {
        me = GetPowerUpOfType(myType);
        SetupGraphics();
        SoundManager.instance.RandomizeSfx(aud, spawnClip);
    }

    void LateUpdate()
    {
        if (!gm.Quit)
            transform.Translate(new Vector3(0, -speed * Time.deltaTime, 0));

        if (gm.levelEnded)
        {
            GameObject fire = gm.fireParticleBool.GetObject();
            fire.transform.position = transform.position;

            // On level end the object is destroyed instead of pooled; OnDisable still lowers the
            // count.
            Destroy(gameObject);

        }
    }

    void SetupGraphics()
    {
        if (myType == PowerupType.Sticky)
        {
            graphic.gameObject.SetActive(false);
            stickyGraphic.gameObject.SetActive(true);
        }
        else
        {
            graphic.gameObject.SetActive(true);
            graphic.sprite = GetPowerUpOfType(myType).sprite;
            stickyGraphic.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            gm.AddScore(10, transform.position);
            gm.pickedPowerups += 1;
            switch (myType)
            {
                case PowerupType.Speed:
                    gm.SpeedUp(true);
                    break;
                case PowerupType.Slow:
                    gm.SpeedUp(false);
                    break;
                case PowerupType.Grow:
                    other.GetComponentInParent<Paddle>().Grow();
                    break;
                case PowerupType.Shrink:
                    other.GetComponentInParent<Paddle>().Shrink();
                    // Shrinking also launches every ball held on the paddle.
                    gm.ShotAllBalls();
                    break;
                case PowerupType.Sticky:
                    other.GetComponent<PaddleGraphic>().Stick();
                    break;
                case PowerupType.Fireball:                  
                    FireBall fb = FindObjectOfType<FireBall>();
                    // At most one fireball exists; a second pickup while one is in play has no
                    // effect beyond score and sound.
                    if (fb == null)
                    {
                        Vector2 ballPos = new Vector2(paddle.transform.position.x, gm.minBallPosYForHit + 0.3f);
                        GameObject fireBall = Instantiate(fireBallPref, ballPos, fireBallPref.transform.rotation).gameObject;
                        fireBall.transform.parent = paddle.transform;
                        fireBall.GetComponent<Ball>().Shot(new Vector2(.5f, 1f));
                    }
                    break;
                case PowerupType.Split:
                    // Only the first ball that is in play, visible, and not a fireball is split.
                    foreach (Ball ball in gm.balls)
                    {
                        if (ball.ballInPlay && !ball.FireBall && ball.gameObject.activeSelf)
                        {
                            Vector3 pos = ball.transform.position;
                            Vector2 dir = ball.GetComponent<Rigidbody>().velocity;
                            // Adds (2, 4) to the velocity, and SummonBalls also fires the negated
                            // vector. Example: a velocity of (1, 3) gives balls along (3, 7) and
                            // (-3, -7).
                            dir.x += 2;
                            dir.y += 4;
                            SummonBalls(pos, dir);
                            SoundManager.instance.RandomizeSfx(gm.aud, me.clip);
                            ReturnToPool();
                            // The early return skips the shared sound and ReturnToPool below,
                            // which is why both are repeated here.
                            return;

                        }
                    }
                    // With no ball in play, two pooled balls are placed on the paddle 0.5 apart
                    // and parented to it without being shot.
                    for (int i = 0; i < 2; i++)
                    {
                        Vector2 ballPos = new Vector2(paddle.transform.position.x, gm.minBallPosYForHit);
                        if (i == 1)
                            ballPos.x -= .5f;
                        GameObject ball = gm.ballBool.GetObject();
                        ball.transform.position = ballPos;
                        ball.transform.parent = paddle.transform;
                    }
                    break;
            }
            SoundManager.instance.RandomizeSfx(gm.aud, me.clip);
            ReturnToPool();

        }
         else if (other.tag == "Death")
        {
            ReturnToPool();
        }
    }

    void ReturnToPool()
    {
        // Stops coroutines first so nothing keeps running on an object that the pool is about to
        // deactivate.
        StopAllCoroutines();
        PooledObject po = GetComponent<PooledObject>();

        if (po != null)
        {
            po.pool.ReturnObject(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void SummonBalls(Vector3 pos, Vector2 dir)
    {
        for (int i = 0; i < 2; i++)
        {
            if (i == 1)
                dir *= -1f;
            GameObject newball = gm.ballBool.GetObject();
            newball.transform.position = pos;
            newball.GetComponent<Ball>().Shot(dir);
        }
    }

    Powerup GetPowerUpOfType(PowerupType typ)
    {
        Powerup toReturn = null;
        // If several entries share a type, the last one wins; null if none match.
        foreach (Powerup p in GM.instance.powerups)
        {
            if (p.myType == typ)
            {
                toReturn = p;
            }
        }
        return toReturn;
    }

    void OnEnable()
    {
        // The pool's warm-up in its Awake can enable this before Start runs or before GM.instance
        // exists. In that case nothing is counted, and OnDisable's null check skips the matching
        // decrement.
        if (gm == null)
        {
            gm = GM.instance;
        }
        if (gm != null)
        {
            gm.powerupsCount += 1;
        }
    }

    void OnDisable()
    {
        if (gm != null)
            gm.powerupsCount -= 1;
    }
}
