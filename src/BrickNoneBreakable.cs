using UnityEngine;

/// <summary>
/// A brick that balls can't break: it is kept in gm.notBreackableBricks, not in gm.bricks, so a
/// level is won around it. Only fire balls and bombs burn it.
/// </summary>
public class BrickNoneBreakable : Bricks
{
    public override void Awake()
    {
        base.Awake();
        breakable = false;
    }

    void Start()
    {
        gm = GM.instance;
        sm = SoundManager.instance;
        gm.notBreackableBricks.Add(this);
    }

    public override void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Ball"))
        {
            sm.RandomizeSfx(aud, hitClips[1]);
        }
    }

    /// <summary>
    /// Burns the brick away; withFire leaves a fire effect where it stood.
    /// </summary>
    public void FireBrick(bool withFire)
    {
        if (destroyed)
        {
            return;
        }
        destroyed = true;
        gm.notBreackableBricks.Remove(this);
        if (withFire)
        {
            GameObject go = gm.fireParticleBool.GetObject();
            go.transform.position = transform.position;
        }
        sm.RandomizeSfx(aud, hitClips[3]);
        Destroy(gameObject.GetComponent<Collider>());
        FadeOut();
        Destroy(gameObject, 2.0f);
    }
}
