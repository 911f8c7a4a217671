using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The Level scene's manager: lives and score, the lists, pools and settings that balls, bricks,
/// paddle and pickups share, and the level's end. Each load of the Level scene brings a new one.
/// </summary>
public class GM : MonoBehaviour
{
    public static GM instance;

    public int lives = 3;
    public float ballSpeed = 6f;
    public float speedUpFactor = 1.5f;
    public float slowDownFactor = 0.6f;
    public float powerupLength = 10f;
    public float minBallPosYForHit = -4.4f;
    // Percent chance that a brick drops a power-up (see Bricks.PowerupLuckySummon).
    public int luckPrecent = 10;
    public float slowMotionScale = 0.3f;
    public float shakeLength = 0.3f;
    public float shakeStrength = 0.2f;
    public float endLevelDelay = 1f;

    public Paddle paddle;
    public AudioSource aud;
    public List<Powerup> powerups;

    [Header("Pools")]
    public SimpleObjectPool ballBool;
    public SimpleObjectPool powerupBool;
    public SimpleObjectPool fireParticleBool;
    public SimpleObjectPool bombExplodeBool;

    [HideInInspector]
    public List<Ball> balls = new List<Ball>();
    [HideInInspector]
    public List<Bricks> bricks = new List<Bricks>();
    [HideInInspector]
    public List<BrickNoneBreakable> notBreackableBricks = new List<BrickNoneBreakable>();
    [HideInInspector]
    public bool Quit;
    [HideInInspector]
    public bool levelEnded;
    [HideInInspector]
    public int powerupsCount;
    [HideInInspector]
    public int pickedPowerups;
    [HideInInspector]
    public int lostBalls;

    int score;
    int destroyedBricks;
    float defaultBallSpeed;
    Coroutine speedRoutine;
    Coroutine timeRoutine;
    Tweener shake;

    void Awake()
    {
        instance = this;
        defaultBallSpeed = ballSpeed;
        Time.timeScale = 1f;
    }

    void LateUpdate()
    {
        foreach (Text t in Transition.instance.livesText)
            t.text = lives.ToString();
        foreach (Text t in Transition.instance.scoreText)
            t.text = score.ToString();
        foreach (Text t in Transition.instance.bricksText)
            t.text = bricks.Count.ToString();
    }

    public void AddScore(int points, Vector3 pos)
    {
        score += points;
    }

    /// <summary>
    /// A life goes only with the last ball; then a new ball waits on the paddle, or with no life
    /// left the game is over. Nothing is lost once the level has ended.
    /// </summary>
    public void LoseLife()
    {
        if (balls.Count > 0 || levelEnded || Quit)
            return;

        lives--;
        if (lives <= 0)
        {
            GameOver();
            return;
        }
        GameObject ball = ballBool.GetObject();
        ball.transform.parent = paddle.transform;
        ball.transform.localPosition = paddle.ballLocalPos;
    }

    public void GameOver()
    {
        Quit = true;
        Transition.instance.gameoverPanel.Show();
    }

    /// <summary>
    /// Counts a destroyed brick; the last breakable one ends the level.
    /// </summary>
    public void DestroyBrick()
    {
        destroyedBricks++;
        if (bricks.Count == 0 && !levelEnded)
        {
            levelEnded = true;
            StartCoroutine("EndLevelRoutine");
        }
    }

    IEnumerator EndLevelRoutine()
    {
        EndSlowMotion(false);
        // Bricks score after they report their end, and the balls explode meanwhile.
        yield return new WaitForSeconds(endLevelDelay);
        GameController.instance.Won(score, destroyedBricks, pickedPowerups, lostBalls);

        Transition t = Transition.instance;
        t.topPanGO.SetActive(false);
        t.winGO.gameObject.SetActive(true);
        t.winGO.transform.DOMoveY(t.winnerGoTarget.position.y, 0.5f);
        t.winGO.Show(score, destroyedBricks, pickedPowerups, lostBalls);
        t.gameoverPanel.Show();
    }

    /// <summary>
    /// Speeds the balls up or slows them down for powerupLength; a repeat pickup restarts the timer.
    /// </summary>
    public void SpeedUp(bool faster)
    {
        ballSpeed = defaultBallSpeed * (faster ? speedUpFactor : slowDownFactor);
        if (speedRoutine != null)
            StopCoroutine(speedRoutine);
        speedRoutine = StartCoroutine("ResetSpeedRoutine");
    }

    IEnumerator ResetSpeedRoutine()
    {
        yield return new WaitForSeconds(powerupLength);
        ballSpeed = defaultBallSpeed;
        speedRoutine = null;
    }

    /// <summary>
    /// Slows time while a ball closes in on the last brick.
    /// </summary>
    public void SlowMotion(Ball ball)
    {
        if (levelEnded || Quit)
            return;
        if (timeRoutine != null)
            StopCoroutine(timeRoutine);
        Time.timeScale = slowMotionScale;
    }

    /// <summary>
    /// Brings time back to normal, over a few frames when smooth, else at once.
    /// </summary>
    public void EndSlowMotion(bool smooth)
    {
        if (timeRoutine != null)
            StopCoroutine(timeRoutine);
        if (smooth)
            timeRoutine = StartCoroutine("NormalTimeRoutine");
        else
            Time.timeScale = 1f;
    }

    IEnumerator NormalTimeRoutine()
    {
        while (Time.timeScale < 1f)
        {
            Time.timeScale = Mathf.Min(1f, Time.timeScale + 0.1f);
            yield return null;
        }
        timeRoutine = null;
    }

    public void CameraShake()
    {
        // A shake still running ends first, so the camera always settles where it was.
        if (shake != null)
            shake.Kill(true);
        shake = Camera.main.transform.DOShakePosition(shakeLength, shakeStrength);
    }

    /// <summary>
    /// Launches every ball that waits on the paddle, as a tap does.
    /// </summary>
    public void ShotAllBalls()
    {
        foreach (Ball ball in balls.ToArray())
        {
            if (!ball.ballInPlay)
            {
                ball.Shot(Vector2.zero);
                ball.PaddleShot();
            }
        }
    }
}
