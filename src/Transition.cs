/*
 * A persistent singleton that drives the screen transition between menu and level and switches
 * their UI roots. Open slides the right area left and the left area right by xOffset, then starts
 * the loading spin. Close slides them back, hides the loading image and tips, and sets closed.
 * RotateLoading and RotateLogo call each other through a tween callback, so the spin keeps
 * repeating until Close kills the tween and stops the coroutines. It also shows the multi-brick
 * "kill" badges and resets the winner display between levels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class Transition : MonoBehaviour {

    public static Transition instance;
    public Camera cam;
    public float animationLength;
    public float delay;
    public Transform loadingImage;
    public Transform rightArea;
    public Transform leftArea;
    public float xOffset;
    public Text[] tipsText;
    public GameObject tipsHolder;

    public GameObject menuUIGo;
    public GameObject LevelUIGO;
    public Alert alert;
    public WebNoteController noteController;
    public RateManager rateManager;

    [Header("Level Stuff")]
    public Text[] livesText;
    public Text[] bricksText;
    public Text[] scoreText;
    public Transform scorePos;
    public WinnerShow winGO;
    public Transform winnerGoTarget;
    public GameObject topPanGO;
    public UIPanel gameoverPanel;
    public GameObject[] kills;

    [Header("Menu Stuff")]
    public UIPanel levelSelectPanel;
    public UIPanel SettingsPanel;
    public LevelController lc;
    public GameObject logo;
    public ScrollSnapRect scroll;

    [TextAreaAttribute(5, 20)]
    public string[] tips;

    private Tweener logoRotator;
    /// <summary>
    /// Set by Close so that the next RotateLoading turns the loading image and tips back on.
    /// </summary>
    private bool closed;
    public Ease easeType = Ease.InOutExpo;
    public Ease rotEas = Ease.InOutBounce;
    private Vector3 winnerGOPos;


    void Awake()
    {
        MakeSingletone();
        RotateLoading();
        ChangeRandomTips();
        // Stores the winner display's starting position so that ResetLevel can put it back there.
        winnerGOPos = winGO.transform.position;
    }
    

    public void Open()
    {
        AdsManager.instance.hideBanner();
        rightArea.DOMoveX(rightArea.position.x - xOffset, 1f);
        leftArea.DOMoveX(leftArea.position.x + xOffset, 1f).OnComplete(() => { RotateLoading(); });
        ChangeRandomTips();
    }

    public void Close()
    {
        AdsManager.instance.showBannerAd();
        // Stops a pending RotateLogo before its 0.3 second wait ends, so the spin cannot start
        // again after closing.
        StopAllCoroutines();
        if (logoRotator != null)
            logoRotator.Kill();

        loadingImage.gameObject.SetActive(false);
                rightArea.DOMoveX(rightArea.position.x + xOffset, 1f);
                leftArea.DOMoveX(leftArea.position.x - xOffset, 1f);
        tipsHolder.SetActive(false);
        closed = true;
    }

    public void RotateLoading()
    {
        if (closed)
        {
            loadingImage.gameObject.SetActive(true);
            tipsHolder.SetActive(true);
            closed = false;
        }
        StartCoroutine("RotateLogo");
    }

    IEnumerator RotateLogo()
    {
        yield return new WaitForSeconds(0.3f);
        if (logoRotator != null)
            logoRotator.Kill();
        // When the one-second spin completes, it calls RotateLoading, which starts this coroutine
        // again and keeps the loop going.
        logoRotator = loadingImage.DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).OnComplete(() => { RotateLoading(); }).SetEase(rotEas);
        loadingImage.DOShakeScale(1f,0.2f,10,90f);
        
    }

    void MakeSingletone()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void ChangeRandomTips()
    {
        // The int Random.Range gives an index from 0 to tips.Length - 1, so tips must hold at
        // least one entry. Every tips text gets the same tip.
        int i = Mathf.RoundToInt(Random.Range(0, tips.Length));
        foreach(Text tip in tipsText)
        {
            tip.text = tips[i];
        }
    }

    public void Level(bool level)
    {
        if (level)
        {
            LevelUIGO.SetActive(true);
            topPanGO.SetActive(true);
            menuUIGo.SetActive(false);
            gameoverPanel.Hide();
        }
        else
        {
            menuUIGo.SetActive(true);
            
            SettingsPanel.Hide();
            // Refreshes the level cells before snapping the scroll to the current level.
            lc.UpdateCells();
            levelSelectPanel.Hide();
            lc.SanpToCurrentLevel();
            LevelUIGO.SetActive(false);
            ResetLevel();
        }
        
    }

    public void ShowKill(int bricks)
    {
        if (bricks > 1 && bricks < 10)
        {
            // Maps brick counts 2 to 9 onto kills indices 0 to 7, so kills needs at least eight
            // entries. For example, 5 bricks show kills[3].
            bricks = bricks - 2;
            foreach (GameObject k in kills)
            {
                // Hides any badge that is already showing, so only one is visible at a time.
                if (k.activeSelf == true)
                {
                    k.SetActive(false);
                }
            }
                kills[bricks].SetActive(true);

            if (bricks == 7)
            {
                // The badge for 9 bricks starts at zero scale, then spins while it grows to half
                // size over one second.
                kills[bricks].transform.localScale = Vector3.zero;
                kills[bricks].transform.DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360);
                kills[bricks].transform.DOScale(0.5f,1f);
            }
        }
    }

    public void ResetLevel()
    {
        winGO.transform.position = winnerGOPos;
        winGO.gameObject.SetActive(false);
        winGO.ResetCounters();
    }

    public void PrepareNextLevel()
    {
        topPanGO.SetActive(true);
        ResetLevel();
    }
}
