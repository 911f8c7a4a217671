/*
 * Runs the whole app flow from a singleton that persists across scene loads. On Start it loads
 * saved progress from a JSON file, sets first-run preferences and a player ID, and loads the menu
 * scene. It then runs a loop of three coroutines: start level, play level, end level. Each
 * coroutine waits on a flag that other scripts set (HasLevelStarted, IsGameOver). The end routine
 * starts the loop again. Won folds a finished level's stats and best score into the saved data,
 * and every progress change goes through Save, which rewrites the same file that Load reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization;
using System;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Flipped by ShowVidAd on each win, so a video ad is requested on every other win, starting
    /// with the first.
    /// </summary>
    int adloop = 0;
    int noads = 0;
    int score = 0;
    int bricks = 0;
    int powerups = 0;
    int ballsLost = 0;
    int maxSpeed = 5;
    int luck = 0;
    int ballSpeed = 3;
    int maxGrow = 1;
    int laserTimer = 5;
    /// <summary>
    /// Best score per level, indexed by level number; ScoreResize never copies index 0, so that
    /// slot stays zero.
    /// </summary>
    int[] scores;

    public static GameController instance;
    public bool newPlayer = true;
    int level = 1;
    int splitBalls = 2;
    int powerupTime = 15;
    /// <summary>
    /// The text "null" marks an ID that has not been assigned yet; LoadingRoutine replaces it with
    /// a generated ID and saves.
    /// </summary>
    string playerID = "null";
    public bool checkConnection = false;
    public bool ConnectionChecked = false;
    public float delay = 1.0f;

    public const string PLAYERPREFSOUNDKEY = "SoundSettings";
    public const string PLAYERPREFSFX = "SoundSFX";
    public const string PLAYERTUTORIAL = "PlayerTutorial";
    public const string PLAYERNAME = "PlayerName";
    public const string PLAYENOTIFICATION = "Notification";
    public const string PLAYERNOTEID = "NoteId";

    private string m_levelScenName = "Level";
    private string m_menuSceneName = "Main";

    /// <summary>
    /// StartLevelRoutine waits until other code sets this true, then clears it so the next pass of
    /// the loop waits again.
    /// </summary>
    [SerializeField]
    private bool m_hasLevelStarted = false;
    private bool m_isGamePlaying = false;
    private bool m_isGameOver = false;
    private bool m_hasLevelFinished = false;

    public UnityEvent startLevelEvent;
    public UnityEvent playLevelEvent;
    public UnityEvent endLevelEvent;

    bool awake = true;

    AsyncOperation asyncLoadLevel;
    public AudioClip clickSound;
    public AudioClip menuClip;
    public Level selectedLevel;
    public List<Level> levels;

    public int NoAds
    {
        get { return noads; }
    }
    public int Level
    {
        get { return level; }
    }
    public string PlayerID
    {
        get { return playerID; }
    }
    public bool HasLevelStarted
    {
        get { return m_hasLevelStarted; }
        set { m_hasLevelStarted = value; }
    }
    public bool IsGamePlaying
    {
        get { return m_isGamePlaying; }
        set { m_isGamePlaying = value; }
    }
    public bool IsGameOver
    {
        get { return m_isGameOver; }
        set { m_isGameOver = value; }
    }
    public bool HasLevelFinished
    {
        get { return m_hasLevelFinished; }
        set { m_hasLevelFinished = value; }
    }
    public FBManager fb;

    void Awake()
    {
        // A duplicate is only destroyed at the end of the frame, so the lines below still run on
        // it.
        MakeSingletone();
        awake = false;
        Application.targetFrameRate = 60;
        fb = FindObjectOfType<FBManager>();
    }

    public void Start()
    {
        StartCoroutine("LoadingRoutine");
    }

    public Level GetLevel(int index)
    {
        // Matches on the level number, not the list position; unknown numbers fall back to the
        // first entry, which requires a non-empty list.
        Level toReturn = levels.Find(x => x.level == index);

        if (toReturn == null)
            toReturn = levels[0];
        return toReturn;
    }

    public bool Won(int totalscore, int destbricks, int pickedPU, int lostB)
    {
        ShowVidAd();
        bricks += destbricks;
        powerups += pickedPU;
        ballsLost += lostB;
        // Only winning the highest unlocked level unlocks the next one: with level 3, winning
        // level 3 gives 4, but replaying level 2 leaves 3.
        if (selectedLevel.level == level)
        {
            level += 1;
            if (fb != null)
            {
                fb.LogAchievedLevelEvent(level.ToString());
            }

        }
        // The score is recorded before Save so that a new best is written to the file; the server
        // update is sent only for a new best.
        bool newScore = SetScore(selectedLevel.level, totalscore);
        Save();
        if (newScore)
            NetworkController.instance.UpdatePlayer();
        Debug.Log("HighScore: " + newScore);
        return newScore;
    }

    void ShowVidAd()
    {
        if (adloop == 0)
        {
            AdsManager.instance.showVideoAd();            
            adloop = 1;
        }
        else
            adloop = 0;
    }

    public int GetScore(int lv)
    {
        // A level beyond the array, or no array at all, reads as a score of 0.
        if (scores != null && scores.Length > lv)
        {
            return scores[lv];
        }
        else
        {
            return 0;
        }
    }

    bool SetScore(int lv, int scor)
    {
        // Grows the array to hold index lv; the new slot starts at 0, so any positive score
        // becomes the new best.
        if (scores == null || scores.Length <= lv)
        {
            ScoreResize(lv, ref scores);
        }

        // A score equal to the stored best does not count as new.
        if (scores[lv] >= scor)
        {
            return false;
        }
        else
        {
            scores[lv] = scor;
            return true;
        }
    }

    public int GetMyScore()
    {
        if (scores != null && scores.Length > 0)
        {
            // The cached total is rebuilt from the per-level bests on each call, replacing
            // whatever value was loaded from the file.
            score = 0;
            foreach (int s in scores)
            {
                score += s;
            }
            return score;
        }
        else
        {
            return 0;
        }
    }

    public void ScoreResize(int Size, ref int[] scor)
    {

        // The new array has length Size + 1 so that index Size is valid. Example: Size 5 with an
        // old length of 3 gives length 6, and only indices 1 and 2 are copied.
        int[] toAssign = new int[Size + 1];

        if (scor != null)
        {
            for (int i = 1; i < Mathf.Min(Size, scor.Length); i++)
            {
                toAssign[i] = scor[i];
            }
        }

        scor = toAssign;
    }

    IEnumerator WinRoutine()
    {
        yield return new WaitForSeconds(1f);
        asyncLoadLevel = SceneManager.LoadSceneAsync("ss");

        // Wait until the asynchronous scene fully loads
        while (!asyncLoadLevel.isDone)
        {
            print("Loading the Scene");
            yield return null;

        }
    }

    string GetPlayerName()
    {
        string toReturn = PlayerPrefs.GetString(PLAYERNAME);
        // Names of 5 to 12 characters pass; any other length gives the "null" text, like an unset
        // ID.
        if (toReturn.Length < 5 || toReturn.Length > 12)
            return "null";
        else
            return toReturn;
    }

    IEnumerator LoadingRoutine()
    {
        // Load runs first so that level and playerID hold their saved values before the selected
        // level and the ID check use them.
        Load();
        selectedLevel = GetLevel(level);

        if (newPlayer)
            Save();
        // Runs after Load and writes preference defaults only on a device that has none.
        PlayerPrefSetter();

        if (playerID == "null")
        {
            // GetUniqueID returns the ID already stored in preferences when one exists, so a lost
            // save file gets the same ID back.
            playerID = GetUniqueID();
            Save();
        }

        // Instance of AsyncOperation 
        asyncLoadLevel = SceneManager.LoadSceneAsync(m_menuSceneName);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoadLevel.isDone)
        {
            yield return null;
        }
        // Cleared before the connection check starts, so the flag reflects only this new check.
        ConnectionChecked = false;
        NetworkController.instance.CheckConnection();

        yield return new WaitForSeconds(.1f);
        SoundManager.instance.PlayBackgroundMusic(menuClip);
        // The loop is started only after the menu scene has fully loaded and the menu music is
        // playing.
        StartCoroutine("RunGameLoop");
    }

    private IEnumerator RunGameLoop()
    {
        // Each phase finishes before the next begins.
        yield return StartCoroutine("StartLevelRoutine");
        yield return StartCoroutine("PlayLevelRoutine");
        yield return StartCoroutine("EndLevelRoutine");
    }

    private IEnumerator StartLevelRoutine()
    {
        Debug.Log("StartLevel");

        if (startLevelEvent != null)
        {
            startLevelEvent.Invoke();
        }
        yield return new WaitForSeconds(2f);
        // Closing the transition reveals the menu; StartMenuAnimation must exist in the menu scene
        // that was just loaded.
        Transition.instance.Level(false);
        Transition.instance.Close();
        FindObjectOfType<StartMenuAnimation>().Animate();

        while (!m_hasLevelStarted)
        {
            yield return null;
        }
        // The transition is opened and given one second before the level scene load begins.
        Transition.instance.Open();
        yield return new WaitForSeconds(1f);
        asyncLoadLevel = SceneManager.LoadSceneAsync(m_levelScenName);

        while (!asyncLoadLevel.isDone)
        {
            yield return null;
        }
        yield return new WaitForSeconds(2f);
        Transition.instance.Level(true);
        Transition.instance.Close();
        m_hasLevelStarted = false;
    }

    private IEnumerator PlayLevelRoutine()
    {
        Debug.Log("PlayLevel");

        if (playLevelEvent != null)
        {
            playLevelEvent.Invoke();
        }

        m_isGamePlaying = true;

        // The game-over flag is checked only after this delay; a flag set earlier is still seen on
        // the first check.
        yield return new WaitForSeconds(delay);

        while (!m_isGameOver)
        {
            yield return null;
        }

        // Both flags are reset so the next round starts with play off and no game over.
        m_isGamePlaying = false;
        m_isGameOver = false;
    }

    private IEnumerator EndLevelRoutine()
    {
        Debug.Log("EndLevel");

        if (endLevelEvent != null)
        {
            endLevelEvent.Invoke();
        }
        Transition.instance.Open();
        yield return new WaitForSeconds(1f);
        asyncLoadLevel = SceneManager.LoadSceneAsync(m_menuSceneName);

        while (!asyncLoadLevel.isDone)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        Transition.instance.Level(false);
        SoundManager.instance.PlayBackgroundMusic(menuClip);

        // A fresh loop is started instead of looping here; the current RunGameLoop then reaches
        // its end.
        StartCoroutine("RunGameLoop");
    }

    /// <summary>
    /// Reloads the level scene directly and leaves the game-loop coroutines and their flags as they
    /// are.
    /// </summary>
    public void RestartLevel()
    {
        Transition.instance.Open();
        StartCoroutine("RestartRoutine");
    }

    public void ToNextLevel()
    {
        Transition.instance.Open();
        // Moving past the last defined level wraps to the first entry through GetLevel's fallback.
        selectedLevel = GetLevel(selectedLevel.level + 1);
        StartCoroutine("RestartRoutine");
    }

    IEnumerator RestartRoutine()
    {
        Transition.instance.gameoverPanel.Hide();
        yield return new WaitForSeconds(1f);
        Transition.instance.PrepareNextLevel();
        asyncLoadLevel = SceneManager.LoadSceneAsync(m_levelScenName);

        while (!asyncLoadLevel.isDone)
        {

            yield return null;
        }

        Transition.instance.Close();
    }

    void PlayerPrefSetter()
    {
        // Only the sound key is checked, so if it exists, none of the other defaults are written,
        // even if they are absent.
        if (!PlayerPrefs.HasKey(PLAYERPREFSOUNDKEY))
        {
            PlayerPrefs.SetInt(PLAYERPREFSOUNDKEY, 1);
            PlayerPrefs.SetInt(PLAYERPREFSFX, 1);
            PlayerPrefs.SetInt(PLAYENOTIFICATION, 1);
            PlayerPrefs.SetInt(PLAYERTUTORIAL, 1);
            PlayerPrefs.SetString(PLAYERNAME, RandomName());
            PlayerPrefs.SetInt(PLAYERNOTEID, 0);
        }
    }

    public string RandomName()
    {
        // Range with int arguments excludes the maximum, so the suffix runs from 1 to 99998.
        return "Anonymous" + UnityEngine.Random.Range(1, 99999);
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

    /// <summary>
    /// Builds a candidate ID on each call from the system language, two random numbers, and hex
    /// timestamps. A stored "ID" preference takes priority, so the result stays the same across
    /// calls and runs once it is set.
    /// </summary>
    public string GetUniqueID()
    {
        string key = "ID";
        var random = new System.Random();
        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        // Seconds since a fixed UTC instant, rounded to an int by Convert.ToInt32 below.
        double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
        string toReturn = Application.systemLanguage + "-"   //系统语言
        + String.Format("{0:X}", random.Next(1000000000)) + "-"   //随机数 十六进制
        + String.Format("{0:X}", Convert.ToInt32(timestamp)) + "-"   //时间戳 十六进制
        + String.Format("{0:X}", Convert.ToInt32(Time.time * 1000000)) + "-"   //系统启动时间 十六进制
        + String.Format("{0:X}", random.Next(1000000000));   //再来个随机数 十六进制
        if (PlayerPrefs.HasKey(key))
        {
            toReturn = PlayerPrefs.GetString(key);
        }
        else
        {
            PlayerPrefs.SetString(key, toReturn);
            PlayerPrefs.Save();
        }
        return toReturn;
    }

    //Data
    void Setup(PlayerData loadedData)
    {
        this.newPlayer = loadedData.newPlayer;
        this.noads = loadedData.noads;
        this.playerID = loadedData.playerID;
        this.bricks = loadedData.bricks;
        this.powerups = loadedData.powerups;
        this.ballsLost = loadedData.ballsLost;
        this.score = loadedData.score;
        this.level = loadedData.level;
        this.ballSpeed = loadedData.ballSpeed;
        this.maxSpeed = loadedData.maxSpeed;
        this.maxGrow = loadedData.maxGrow;
        this.luck = loadedData.luck;
        this.laserTimer = loadedData.laserTimer;
        this.splitBalls = loadedData.splitBalls;
        this.powerupTime = loadedData.powerupTime;
        this.scores = loadedData.scores;
    }

    public void Click()
    {
        SoundManager.instance.PlaySingle(clickSound);
    }

    public void Save()
    {

        PlayerData data = new PlayerData(newPlayer, noads, playerID, score, bricks, powerups, ballsLost, maxSpeed, level, luck, ballSpeed, maxGrow, laserTimer, splitBalls, powerupTime, scores);
        // Overwrites settings.dat in the persistent data folder with the full current state.
        File.WriteAllText(Application.persistentDataPath + "/settings.dat", JsonUtility.ToJson(data));
    }

    public void Load()
    {
        if (File.Exists(Application.persistentDataPath + "/settings.dat"))
        {
            // Pre-filled with the current values, because FromJsonOverwrite only replaces fields
            // present in the JSON; missing fields keep the current values, except playerID, which
            // defaults to "null".
            PlayerData loadedData = new PlayerData(newPlayer, noads, "null", score, bricks, powerups, ballsLost, maxSpeed, level, luck, ballSpeed, maxGrow, laserTimer, splitBalls, powerupTime, scores);
            try
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(Application.persistentDataPath + "/settings.dat"), loadedData);
            }
            catch (ArgumentException)
            {
                Save();
                return;
            }
            Setup(loadedData);
        }
        else
            Save();
    }
}

/// <summary>
/// JSON-serialized mirror of the controller's saved fields; Save and Load must pass the constructor
/// arguments in the same order.
/// </summary>
[Serializable]
class PlayerData
{
    public bool newPlayer;
    public int noads;
    public string playerID = "null";
    public int score;
    public int bricks;
    public int powerups;
    public int ballsLost;
    public int maxSpeed;
    public int level = 1;
    public int luck;
    public int ballSpeed;
    public int maxGrow;
    public int laserTimer;
    public int splitBalls = 2;
    public int powerupTime = 15;
    public int[] scores;
    public PlayerData(bool newPlayer, int noads, string playerID, int score, int bricks,
     int powerups, int ballsLost, int maxSpeed, int level, int luck, int ballSpeed, int maxGrow, int laserTimer, int splitBalls, int powerupTime, int[] scores)
    {
        this.newPlayer = newPlayer;
        this.noads = noads;
        this.playerID = playerID;
        this.score = score;
        this.bricks = bricks;
        this.ballsLost = ballsLost;
        this.powerups = powerups;
        this.maxSpeed = maxSpeed;
        this.level = level;
        this.luck = luck;
        this.ballSpeed = ballSpeed;
        this.maxGrow = maxGrow;
        this.laserTimer = laserTimer;
        this.splitBalls = splitBalls;
        this.powerupTime = powerupTime;
        this.scores = scores;
    }

    /// <summary>
    /// Resets playerID to the "null" marker when a serializer that honors OnDeserializing starts
    /// filling this object.
    /// </summary>
    [OnDeserializing]
    private void SetPlayerIDDefault(StreamingContext sc)
    {
        playerID = "null";
    }
}
