/*
 * Models a brick that ball hits weaken; it fades out while other bricks remain and bursts into
 * particles when it is the last, while fire destroys it directly. Each brick registers in
 * gm.bricks in Start. Kill removes it, reports to gm, scores, may drop a powerup and, for a bomb,
 * sets alight nearby bricks in a staggered chain. Horizontal movers measure free room with
 * raycasts and swing across it with DOTween, and vertical movers tween and are turned back in
 * LateUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG;

public enum Axies { X, Y };

public class Bricks : MonoBehaviour {

    public GameObject brickParticle;

    [SerializeField]
    public int strength = 1;
    private Renderer _renderer;
    /// <summary>
    /// Indexed by strength - 1, so it needs at least as many colors as the starting strength.
    /// </summary>
    public Color[] colors;

    [Header("Brick Type Mark one")]
    public bool iron;
    public bool rounded;
    public bool mover;
    public Ease easeType;
    public bool toRight;
    public Axies MoverAxies;
    /// <summary>
    /// Horizontal travel distance, set from the raycasts in StartMovementRoutine.
    /// </summary>
    float steps = 2f;

    public LayerMask lm;

    [HideInInspector]
    public bool breakable = true;

    

    
    public bool PowerupABS;
    public bool bomb;

    public AudioClip[] hitClips;

    /// <summary>
    /// Travel direction for movers, +1 or -1.
    /// </summary>
    float dir = 1f;

    private Color mycolor;

    protected AudioSource aud;

    protected bool destroyed;

    [Header("This initlaizes from level generator (Dont Edit)")]
    public float posX;
    [Header("This initlaizes from level generator (Dont Edit)")]
    public float posY; 

	public virtual void Awake ()
    {
        // The color comes from the inspector strength before a rounded brick is raised to 3.
        ChangeColor();
        aud = GetComponent<AudioSource>();
        if (rounded)
        {
            strength = 3;
        }
        posX = transform.position.x;
        posY = transform.position.y;
        rb = GetComponent<Rigidbody>();
        // hitClips needs at least four entries: 0 for destruction, 1 for rounded hits and 3 for
        // fire.
        desClip = hitClips[0];
	}

    protected GM gm;
    protected SoundManager sm;
    private Rigidbody rb;

    protected AudioClip desClip;

    private void Start()
    {
        gm = GM.instance;
        sm = SoundManager.instance;
        gm.bricks.Add(this);
        if (mover)
        {
            StartCoroutine("StartMovementRoutine");
        }
    }

    // Update is called once per frame
    void LateUpdate () {
        if (mover)
        {
            MoverLateUpdate();
        }

    }

    public virtual void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Ball"))
        {
            if (!destroyed)
            {
                // Every ball hit lowers strength, but only rounded bricks survive with strength
                // left; any other brick goes on its first hit. A rounded brick brightens at 3 → 2
                // and 2 → 1, and is removed at 1 → 0.
                strength--;
                if(rounded && strength > 0)
                {
                    Color alteredColor = BrightnessInc(mycolor);
                    SetColor(alteredColor);
                    sm.RandomizeSfx(aud, hitClips[1]);
                }
                else if(gm.bricks.Count > 1)
                {

                    HideBrick(other.gameObject.GetComponent<Ball>());
                } else
                {

                    DestroyBrick(other.gameObject.GetComponent<Ball>());
                }
            }
        }
        else if(mover)
        {
            // A horizontal mover ignores bricks at a different x.
            if(MoverAxies == Axies.X)
            {
                if (other.transform.position.x != this.transform.position.x && other.gameObject.tag == "Brick")
                {
                    return;
                }
            }
            MoverCollission();

        }
    }

    private DG.Tweening.Tweener moveTween;

    public void Fire()
    {
        // The destroyed check stops a brick from being killed twice, for example by overlapping
        // bomb chains.
        if (!destroyed)
        {
            FireBrick();
        }
    }

    [ContextMenu("ChangeColor")]
    public void ChangeColor()
    {
        if (bomb)
        {
            return;
        }

        if (_renderer == null)
        {
            _renderer = GetComponent<Renderer>();
        }
        SetColor(colors[strength - 1]);
    }

    public void SetColor(Color color)
    {
        if (_renderer == null)
        {
            _renderer = GetComponent<Renderer>();
        }
        _renderer.material.color = color;
        mycolor = color;
    }

    void SummonPowerup()
    {
        // At most three powerups can exist at once, as counted by gm.
        if(gm.powerupsCount >= 3)
        {
            return;
        }

        // Casting the index assumes PowerupType values run from 0 without gaps.
        int testValue = UnityEngine.Random.Range(0, System.Enum.GetValues(typeof(PowerupType)).Length);

        PowerupType myType = (PowerupType)testValue;
        
        GameObject go = gm.powerupBool.GetObject();
        go.transform.position = transform.position;
        PowerupController pw = go.GetComponent<PowerupController>();
        pw.myType = myType;
        pw.Setup();
        
    }

    protected void HideBrick(Ball ball)
    {
        ball.BrickKilledByMe();
        Kill(desClip, true, true);
    }

    protected void DestroyBrick(Ball ball)
    {
        ball.BrickKilledByMe();

        GameObject go = Instantiate(brickParticle, transform.position, brickParticle.transform.rotation);

        Kill(hitClips[0]);
        
        UnityEngine.ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
        main.startColor = mycolor;
    }

    void FireBrick()
    {
        GameObject go = gm.fireParticleBool.GetObject();
        go.transform.position = transform.position;

        Kill(hitClips[3]);
    }

    GameObject Kill(AudioClip clip, bool destroy = true, bool hide = false)
    {
        // The brick leaves gm.bricks first, so the powerup roll below counts only the bricks still
        // left.
        destroyed = true;
        GameObject temp = null;
        gm.bricks.Remove(this);
        gm.DestroyBrick();
        Scores();
        sm.RandomizeSfx(aud, clip);

        // Dropping the collider stops further hits while the brick fades or waits to be destroyed.
        Destroy(gameObject.GetComponent<Collider>());
        // PowerupABS bricks always try to summon, within the cap, while others roll for it.
        if (!PowerupABS)
        {
            PowerupLuckySummon();
        }
        else
        {
            SummonPowerup();
        }

        if (hide)
        {
            FadeOut();
        }

        if (bomb)
        {
            GameObject go = gm.bombExplodeBool.GetObject();
            go.transform.position = transform.position;

            StartCoroutine("Explode");
            Destroy(gameObject.GetComponent<Renderer>());

            // A bomb skips the timed destroy because Explode destroys the object after its chain.
            destroy = false;

            gm.CameraShake();
        }

        if (destroy)
        {
            // A fading brick keeps its renderer so the shrink stays visible.
            if (!hide)
            {
                Destroy(gameObject.GetComponent<Renderer>());

            }
            Destroy(gameObject, 2.0f);
        }
        return temp;
    }

    public virtual void FadeOut()
    {
        transform.DOScale(0f, 0.5f);
    }

    protected virtual void Scores()
    {
        if (bomb)
        {
            gm.AddScore(8, transform.position);
            return;
        }

        if (rounded)
        {
            gm.AddScore(4, transform.position);
        }
        else if (mover)
        {
            gm.AddScore(5, transform.position);
        }
        else
        {
            gm.AddScore(3,transform.position);
        }
    }

    Color BrightnessInc(Color alteredColor)
    {
        // Adds 0.5 to each channel at or below 0.95, so values can pass 1. (0.2, 0.4, 0.9) becomes
        // (0.7, 0.9, 1.4), and the next hit gives (1.2, 1.4, 1.4) because mycolor keeps the last
        // result.
        if (alteredColor.r <= 0.95f)
        {
            alteredColor.r += 0.5f;
        }
        if (alteredColor.b <= 0.95f)
        {
            alteredColor.b += 0.5f;
        }
        if (alteredColor.g <= 0.95f)
        {
            alteredColor.g += 0.5f;
        }

        return alteredColor;
    }

    void PowerupLuckySummon()
    {
        // Range yields 0 to 99 and the test is inclusive, so luckPrecent 10 gives 11 in 100. No
        // roll happens unless at least two other bricks remain.
        int chance = UnityEngine.Random.Range(0, 100);
        if(chance <= gm.luckPrecent && gm.bricks.Count > 1)
        {
            SummonPowerup();
        }
    }

    //#####################################################################

    void MoverStart()
    {
        if (!toRight)
        {
            // toRight flips the raycast-chosen direction once more.
            dir *= -1f;
        }

        // A mover with 0.5 units of room or less never starts.
        if (steps > 0.5)
        {
            ReverseMove(false);
        }
        
    }

    void MoverCollission()
    {
    }

    void MoverLateUpdate()
    {
        if(MoverAxies ==Axies.Y)
        {
            // Turns only while heading on past y = -3 or past the row it started in.
            if (transform.position.y < -3f && dir < 0 || transform.position.y > posY && dir > 0)
            {
                ReverseMove(true);
            }
        }

        if (MoverAxies == Axies.X && mover)
        {
        }
    }

    void ReverseMove(bool rev=true)
    {
        if (moveTween != null)
        {
            // The running tween stops where it stands before the new one starts.
            moveTween.Kill(false);
        }

        if(rev)
        {
            dir *= -1f;
        }

        if(MoverAxies == Axies.X)
        {
            // Moves steps units over steps/2 seconds, 2 units per second, and on completion
            // reverses, so the brick swings back and forth. With steps 3, each leg takes 1.5 s.
            moveTween = transform.DOMoveX(transform.position.x + steps * dir, steps/2f).SetEase(easeType).OnComplete(delegate { ReverseMove(); });
        } else
        {
            // A vertical mover heads 30 units away over 15 s and MoverLateUpdate turns it back
            // below y = -3 and above its starting row.
            moveTween = transform.DOMoveY(transform.position.y + 30f * dir, 15f).SetEase(easeType);
            
        }

        
    }

    IEnumerator StartMovementRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        Vector3 direction = Vector3.right;
        float dist = 0f;
        RaycastHit hit;
        // Heads toward the farther hit. A right hit at 2 and a left hit at 3.5 give dir -1 and
        // steps 3. With no hit, steps is -0.5 and the brick stays put.
        if (Physics.Raycast(transform.position, direction, out hit, Mathf.Infinity))
        {
            dist = hit.distance;
        }
        if (Physics.Raycast(transform.position, -direction, out hit, Mathf.Infinity))
        {
            if(hit.distance > dist)
            {
                dist = hit.distance;
                dir *= -1f;
            }
        }
        steps = dist - 0.5f;
        
        MoverStart();
        yield return null;
    }

    List<Bricks> NeighoursBricks(int cells, List<Bricks> brks)
    {
        List<Bricks> bs = new List<Bricks>();

        float height = FindObjectOfType<LevelGenerator>().height;

        // The neighbourhood spans ±cells units in x and ±cells row heights in y around the spawn
        // position.
        float maxHeight = (height * cells) + posY;
        float minHeight = (posY) - height*cells;

        float maxX = cells + posX;
        float minX = (posX) - cells;


        bs = brks.FindAll(delegate (Bricks b) { return b.posX <= maxX && b.posX >= minX && b.posY <= maxHeight && b.posY >= minHeight; });


        return bs;
    }

    List<BrickNoneBreakable> NeighoursBricks(int cells, List<BrickNoneBreakable> brks)
    {
        List<BrickNoneBreakable> bs = new List<BrickNoneBreakable>();


        float height = FindObjectOfType<LevelGenerator>().height;

        float maxHeight = (height * cells) + posY;
        float minHeight = (posY) - height * cells;

        float maxX = cells + posX;
        float minX = (posX) - cells;


        bs = brks.FindAll(delegate (BrickNoneBreakable b) { return b.posX <= maxX && b.posX >= minX && b.posY <= maxHeight && b.posY >= minHeight; });


        return bs;
    }

    /// <summary>
    /// Linear scan for the nearest brick, giving null for an empty array.
    /// </summary>
    Bricks GetClosestBrick(Bricks[] bricks)
    {
        Bricks closest = null;
        float closestDist = Mathf.Infinity;
        Vector3 currentPos = transform.position;

        foreach (Bricks brick in bricks)
        {
            float dist = Vector3.Distance(brick.transform.position, currentPos);

            if (dist < closestDist)
            {
                closest = brick;
                closestDist = dist;
            }
        }
        return closest;
    }

    IEnumerator Explode()
    {
        // FindAll returns a new list, so bricks leaving gm.bricks while they burn do not disturb
        // the loop. A neighbouring bomb fired here starts its own Explode, spreading the chain.
        List<Bricks> bs = NeighoursBricks(1, gm.bricks);
        foreach (Bricks b in bs)
        {
            b.Fire();
            yield return new WaitForSeconds(0.05f);
        }

        List<BrickNoneBreakable> bz = NeighoursBricks(1, gm.notBreackableBricks);
        foreach (BrickNoneBreakable b in bz)
        {
            b.FireBrick(true);
            yield return new WaitForSeconds(0.05f);
        }

        Destroy(gameObject);
    }
}
