/*
 * Builds in code what the game's scripts expect from Unity's editor, then drives the game one text
 * command at a time. Setup names the layers, makes the prefabs through Engine.Prefab, and ties a
 * builder to each of the scene names Preload, Main and Level before loading Preload. The builders
 * wire components to one another and to the prefabs Setup passes in. Do turns a command into
 * pointer input, frames or the call a button would make, and answers with Status, a one-line
 * summary read back from Transition, GameController and GM. Show draws the Level scene's playfield
 * as a character grid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does Unity's part for the game's scripts and no more: the layers, the prefabs and the scenes
/// "Preload", "Main" and "Level", built in code as Unity would read them, with blank placeholders
/// for art and sound; then the device's input and the scenes' buttons, one command at a time.
/// </summary>
public static class Game
{
    /// <summary>
    /// Layer numbers used both for the names and for the collision matrix below; an uncaged fire
    /// ball is the only thing put on FireBallLayer.
    /// </summary>
    const int BallLayer = 8, BrickLayer = 9, FireBallLayer = 10;
    /// <summary>
    /// Pointer input starts at this point, in screen pixels; it is computed once from Screen's size
    /// when the class is first used.
    /// </summary>
    static readonly Vector3 screenCentre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

    /// <summary>
    /// One array of rows per level, read by LevelGenerator against the keys string set in
    /// BuildLevel: each character's index there picks the brick prefab at the same index in Setup's
    /// array. For example 'u' is index 9, the unbreakable brick, and '3' is index 2, the strength-3
    /// brick; '.' is not in the keys and leaves the cell empty. Every row here is five characters,
    /// so columns fall at x = -2 to 2.
    /// </summary>
    static readonly string[][] levelRows =
    {
        new[] { "u.3.u", "..2..", "..1.." },
        new[] { "12321", "2b1b2", "1.b.1" },
        new[] { "rrirr", "x....", "..p.." },
        new[] { "1y.y1", "c.1.f", "11111" },
        new[] { ".....", ".....", "1111.", "2222.", "3333.", "1111.", "2222." },
    };

    /// <summary>
    /// Do, Status and Show read Transition and GameController, whose objects only the Preload
    /// builder makes, so this must run before any of them.
    /// </summary>
    public static void Setup(string dataPath, int seed, string serverUrl)
    {
        Engine.Reset(dataPath, seed);
        LayerMask.names[BallLayer] = "Ball";
        LayerMask.names[BrickLayer] = "Brick";
        LayerMask.names[FireBallLayer] = "FireBall";
        // Balls never bounce off one another, and a free fire ball passes through bricks instead
        // of bouncing, leaving its triggers to reach them; a caged fire ball is on BallLayer and
        // still collides with bricks.
        Physics.IgnoreLayerCollision(BallLayer, BallLayer);
        Physics.IgnoreLayerCollision(BrickLayer, FireBallLayer);

        // This one particle prefab is passed to every ball, brick and pool that takes an effect.
        GameObject effect = Engine.Prefab(() => Obj("Effect").AddComponent<ParticleSystem>().gameObject);
        GameObject ball = Engine.Prefab(() => MakeBall("Ball", effect, false, false));
        GameObject fireBall = Engine.Prefab(() => MakeBall("FireBall", effect, true, false));
        GameObject powerup = Engine.Prefab(() => MakePowerup(fireBall));
        // The order here is the index that BuildLevel's keys select, so a new prefab needs its
        // character at the same position in that string; the last two entries are caged balls,
        // placed in a level like bricks.
        GameObject[] bricks =
        {
            Engine.Prefab(() => MakeBrick(effect, b => b.strength = 1)),
            Engine.Prefab(() => MakeBrick(effect, b => b.strength = 2)),
            Engine.Prefab(() => MakeBrick(effect, b => b.strength = 3)),
            Engine.Prefab(() => MakeBrick(effect, b => b.rounded = true)),
            Engine.Prefab(() => MakeBrick(effect, b => { b.iron = true; b.strength = 3; })),
            Engine.Prefab(() => MakeBrick(effect, b => { b.mover = true; b.toRight = true; b.MoverAxies = Axies.X; })),
            Engine.Prefab(() => MakeBrick(effect, b => { b.mover = true; b.MoverAxies = Axies.Y; })),
            Engine.Prefab(() => MakeBrick(effect, b => b.bomb = true)),
            Engine.Prefab(() => MakeBrick(effect, b => b.PowerupABS = true)),
            Engine.Prefab(() => MakeBrick(effect, null, true)),
            Engine.Prefab(() => MakeBall("CagedBall", effect, false, true)),
            Engine.Prefab(() => MakeBall("CagedFireBall", effect, true, true)),
        };
        // Levels are numbered from 1 in array order, and LevelController pairs cell i with
        // levels[i], so this order is the level select's order.
        List<Level> levels = levelRows.Select((rows, i) => new Level { level = i + 1, rows = rows }).ToList();

        // Each builder is tied to a scene name; the Level builder gets the prefabs made above
        // rather than making its own.
        Engine.RegisterScene("Preload", () => BuildPreload(levels, serverUrl));
        Engine.RegisterScene("Main", BuildMain);
        Engine.RegisterScene("Level", () => BuildLevel(effect, ball, powerup, bricks));
        SceneManager.LoadScene("Preload");
    }

    // ---- Building blocks ----

    static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, string tag = "Untagged", bool active = true)
    {
        // Tag and active state are set at creation; the parent is set before localPosition, so x
        // and y are relative to the parent, or world positions when parent is null.
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Each call makes a new material named after the object, so painted objects don't share one.
    /// </summary>
    static void Paint(GameObject go, Color color) { go.AddComponent<Renderer>().sharedMaterial = new Material(go.name) { color = color }; }

    static T Solid<T>(GameObject go, bool trigger = false) where T : Collider
    {
        T c = go.AddComponent<T>();
        c.isTrigger = trigger;
        return c;
    }

    static BoxCollider Box(GameObject go, float width, float height, bool trigger = false)
    {
        BoxCollider box = Solid<BoxCollider>(go, trigger);
        box.size = new Vector3(width, height, 1f);
        return box;
    }

    /// <summary>
    /// Names the clips name0 to name(count-1); Clips("brick-hit", 4) gives indices 0 to 3, which
    /// covers BrickNoneBreakable's use of hitClips[1] and hitClips[3].
    /// </summary>
    static AudioClip[] Clips(string name, int count) => Enumerable.Range(0, count).Select(i => new AudioClip(name + i)).ToArray();

    static Text Label(string name, Transform parent) => Obj(name, parent).AddComponent<Text>();

    // ---- Prefabs ----

    static GameObject MakeBall(string name, GameObject effect, bool fire, bool caged)
    {
        // Caged wins over fire: a caged fire ball is tagged CagedBall, not FireBall.
        GameObject go = Obj(name, tag: caged ? "CagedBall" : fire ? "FireBall" : "Ball");
        go.layer = fire && !caged ? FireBallLayer : BallLayer;
        Paint(go, fire ? new Color(1f, 0.5f, 0f) : Color.white);
        go.AddComponent<Light>().enabled = false;
        go.AddComponent<AudioSource>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        // A fire ball's trigger, wider than its body, finds the balls and bricks that it burns.
        if (fire)
            Solid<SphereCollider>(go, true).radius = 0.4f;
        // Every ball's solid body is this 0.2-radius sphere, half the fire trigger's radius.
        Solid<SphereCollider>(go).radius = 0.2f;
        Ball ball = go.AddComponent<Ball>();
        ball.FireBall = fire;
        ball.cagedBall = caged;
        ball.hitClips = Clips("ball-hit", 3);
        ball.killClip = new AudioClip("kill");
        ball.cagedFreeClip = new AudioClip("caged-free");
        ball.magicClip = new AudioClip("magic");
        ball.magicEndClip = new AudioClip("magic-end");
        ball.fireClip = new AudioClip("fire");
        // All three effect slots point at the shared effect prefab.
        ball.explossion = ball.endLevelExplosion = ball.livingEffectPref = effect;
        ball.magicBallMat = new Material("magic") { color = new Color(0f, 0.3f, 1f) };
        ball.defultMat = new Material("ball");
        ball.tarialParticle = Obj("Trail", go.transform, active: false);
        ball.tarialParticle.AddComponent<ParticleSystem>();
        if (fire)
        {
            ball.fireEffectArround = Obj("Flames", go.transform).AddComponent<ParticleSystem>();
            // Only an uncaged fire ball carries the FireBall component; a caged one gets the
            // flames but not the component.
            if (!caged)
                go.AddComponent<FireBall>();
        }
        return go;
    }

    static GameObject MakePowerup(GameObject fireBall)
    {
        GameObject go = Obj("Powerup", tag: "Powerup");
        go.AddComponent<Rigidbody>().isKinematic = true;
        // The pickup's box is a trigger, so it passes through what it meets instead of colliding.
        Box(go, 0.6f, 0.3f, true);
        go.AddComponent<AudioSource>();
        PowerupController pc = go.AddComponent<PowerupController>();
        pc.spawnClip = new AudioClip("powerup-spawn");
        pc.fireBallPref = fireBall;
        GameObject icon = Obj("Icon", go.transform);
        pc.graphic = icon.AddComponent<SpriteRenderer>();
        Obj("Sticky", go.transform, active: false).AddComponent<Animator>();
        return go;
    }

    static GameObject MakeBrick(GameObject effect, Action<Bricks> kind, bool unbreakable = false)
    {
        GameObject go = Obj("Brick", tag: "Brick");
        go.layer = BrickLayer;
        Paint(go, Color.white);
        go.AddComponent<AudioSource>();
        // A solid box of 0.95 by 0.45 in LevelGenerator's default 1 by 0.5 cell leaves a 0.05 gap
        // between neighbouring bricks.
        Box(go, 0.95f, 0.45f);
        // Wider than the brick: a ball inside it is close to the brick (slow motion near the last one).
        Box(go, 1.2f, 0.9f, true);
        // A child trigger the size of the solid box, tagged FireMe.
        Box(Obj("FireMe", go.transform, tag: "FireMe"), 0.95f, 0.45f, true);
        // BrickNoneBreakable derives from Bricks, so the field setup below applies to both.
        Bricks b = unbreakable ? go.AddComponent<BrickNoneBreakable>() : go.AddComponent<Bricks>();
        b.colors = new[] { new Color(0.2f, 0.8f, 0.2f), new Color(0.9f, 0.8f, 0.1f), new Color(0.9f, 0.2f, 0.2f) };
        b.hitClips = Clips("brick-hit", 4);
        b.brickParticle = effect;
        // kind sets what makes each prefab differ; null, as for the unbreakable brick, keeps the
        // defaults.
        kind?.Invoke(b);
        return go;
    }

    // ---- Scenes ----

    static void BuildPreload(List<Level> levels, string serverUrl)
    {
        // GameController gets the level list Setup built; LevelController and Status read it from
        // there.
        GameObject root = Obj("GameController");
        GameController gc = root.AddComponent<GameController>();
        gc.levels = levels;
        gc.clickSound = new AudioClip("click");
        gc.menuClip = new AudioClip("menu-music");
        // These live on GameController's object, which it keeps across scene loads.
        root.AddComponent<FBManager>();
        root.AddComponent<AdsManager>();
        // The server address from Setup replaces the field's default.
        root.AddComponent<NetworkController>().serverUrl = serverUrl;

        GameObject sound = Obj("SoundManager");
        SoundManager sm = sound.AddComponent<SoundManager>();
        // Two separate sources, so effects and music play on their own channels.
        sm.efxSource = sound.AddComponent<AudioSource>();
        sm.musicSource = sound.AddComponent<AudioSource>();

        GameObject uiCamera = Obj("CamerUI");
        uiCamera.AddComponent<CamerUI>();
        uiCamera.AddComponent<test>();
        // The UI camera is handed to Transition, and the level count sizes the level-select cells.
        BuildTransition(uiCamera.AddComponent<Camera>(), levels.Count);
    }

    static void BuildTransition(Camera cam, int levelCount)
    {
        GameObject go = Obj("Transition");
        Transform t = go.transform;
        Transition tr = go.AddComponent<Transition>();
        tr.cam = cam;
        tr.animationLength = 1f;
        tr.xOffset = 5f;
        // The two areas sit 2.5 either side of the transition's centre, 5 apart, the same as
        // xOffset.
        tr.leftArea = Obj("LeftArea", t, -2.5f).transform;
        tr.rightArea = Obj("RightArea", t, 2.5f).transform;
        tr.loadingImage = Obj("Loading", t).transform;
        tr.tipsHolder = Obj("Tips", t);
        tr.tipsText = new[] { Label("Tip", tr.tipsHolder.transform) };
        tr.tips = new[] { "Drag anywhere to move the paddle.", "Nine bricks in a row make a magic ball.", "Bombs set off their neighbours." };

        // Menu and level UI start inactive; Status lists them as up only once something activates
        // them.
        tr.menuUIGo = Obj("MenuUI", t, active: false);
        Transform menu = tr.menuUIGo.transform;
        tr.logo = Obj("Logo", menu);
        tr.alert = Obj("Alert", menu).AddComponent<Alert>();
        tr.noteController = Obj("Notes", menu).AddComponent<WebNoteController>();
        tr.rateManager = Obj("Rate", menu).AddComponent<RateManager>();
        tr.scroll = Obj("Scroll", menu).AddComponent<ScrollSnapRect>();
        tr.SettingsPanel = Obj("Settings", menu).AddComponent<UIPanel>();
        GameObject levelSelect = Obj("LevelSelect", menu);
        tr.levelSelectPanel = levelSelect.AddComponent<UIPanel>();
        tr.lc = levelSelect.AddComponent<LevelController>();
        // One label per level, Cell1 to CellN; with the five levels Setup defines, Cell1 to Cell5.
        tr.lc.cells = Enumerable.Range(1, levelCount).Select(i => Label("Cell" + i, levelSelect.transform)).ToArray();
        // Two cells a page: with five levels SanpToCurrentLevel gives pages 0 to 2, e.g. unlocked
        // level 3 gives (3 - 1) / 2 = 1.
        tr.lc.cellsPerPage = 2;

        tr.LevelUIGO = Obj("LevelUI", t, active: false);
        Transform level = tr.LevelUIGO.transform;
        tr.topPanGO = Obj("TopPanel", level);
        // Single-element arrays: GM.LateUpdate writes every element, and Status reads element 0.
        tr.livesText = new[] { Label("Lives", tr.topPanGO.transform) };
        tr.scoreText = new[] { Label("Score", tr.topPanGO.transform) };
        tr.bricksText = new[] { Label("Bricks", tr.topPanGO.transform) };
        tr.scorePos = Obj("ScorePos", level).transform;
        // Starts inactive at y = -8; GM's end-of-level routine activates it and moves it up to
        // WinTarget's y over half a second.
        GameObject win = Obj("Win", level, 0f, -8f, active: false);
        tr.winGO = win.AddComponent<WinnerShow>();
        tr.winGO.scoreText = Label("WinScore", win.transform);
        tr.winGO.bricksText = Label("WinBricks", win.transform);
        tr.winGO.powerupsText = Label("WinPowerups", win.transform);
        tr.winGO.lostBallsText = Label("WinLostBalls", win.transform);
        tr.winnerGoTarget = Obj("WinTarget", level, 0f, 1f).transform;
        // The same end panel shows for a won level (GM's end routine) and a lost one
        // (GM.GameOver), and Do accepts restart, next and menu only while it is active.
        tr.gameoverPanel = Obj("EndPanel", level, active: false).AddComponent<UIPanel>();
        // Range(2, 8) yields 2 through 9: eight inactive objects named Kill2 to Kill9.
        tr.kills = Enumerable.Range(2, 8).Select(i => Obj("Kill" + i, level, active: false)).ToArray();
    }

    static void BuildMain()
    {
        GameObject menu = Obj("Menu");
        menu.AddComponent<ShareApp>();
        // Three child objects, in this order, become the menu animation's items.
        menu.AddComponent<StartMenuAnimation>().items = new[] { "Play", "Share", "SettingsButton" }.Select(n => Obj(n, menu.transform).transform).ToArray();
    }

    static void BuildLevel(GameObject effect, GameObject ballPrefab, GameObject powerupPrefab, GameObject[] brickPrefabs)
    {
        // Tagged MainCamera, which Camera.main finds for GM.CameraShake; z = -10 puts it in front
        // of the playfield at z = 0.
        Obj("Main Camera", null, 0f, 0f, "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);

        GameObject gmGo = Obj("GM");
        GM gm = gmGo.AddComponent<GM>();
        gm.aud = gmGo.AddComponent<AudioSource>();
        // One Powerup per PowerupType value, its name, clip and sprite all named after the value.
        gm.powerups = Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>()
            .Select(p => new Powerup { name = p.ToString(), myType = p, clip = new AudioClip(p.ToString()), sprite = new Sprite(p.ToString()) }).ToList();
        // Each pool hangs under GM's object with the same initial size of 5.
        SimpleObjectPool Pool(string name, GameObject prefab)
        {
            SimpleObjectPool pool = Obj(name, gmGo.transform).AddComponent<SimpleObjectPool>();
            pool.prefab = prefab;
            pool.init = 5;
            return pool;
        }
        gm.ballBool = Pool("BallPool", ballPrefab);
        gm.powerupBool = Pool("PowerupPool", powerupPrefab);
        // Fire and bomb pools share the one effect prefab.
        gm.fireParticleBool = Pool("FirePool", effect);
        gm.bombExplodeBool = Pool("BombPool", effect);

        // Walls are 0.5 thick at x = ±3.5, so the open field runs from -3.25 to 3.25; the top
        // wall's underside is at 5.5.
        GameObject left = Obj("LeftWall", null, -3.5f);
        GameObject right = Obj("RightWall", null, 3.5f);
        Box(left, 0.5f, 13f);
        Box(right, 0.5f, 13f);
        Box(Obj("TopWall", null, 0f, 5.75f), 7.5f, 0.5f);
        // A trigger tagged Death below the paddle, 8 units wide so it reaches past both walls.
        Box(Obj("DeathZone", null, 0f, -6.5f, "Death"), 8f, 1f, true);

        GameObject paddleGo = Obj("Paddle", null, 0f, -4.5f);
        GameObject graphic = Obj("PaddleGraphic", paddleGo.transform, tag: "Player");
        // Scaled 2 wide, so its 1 by 0.3 box covers 2 by 0.3 in the world.
        graphic.transform.localScale = new Vector3(2f, 1f, 1f);
        Box(graphic, 1f, 0.3f);
        Paint(graphic, Color.white);
        PaddleGraphic pg = graphic.AddComponent<PaddleGraphic>();
        pg.stick = new AudioClip("stick");
        Obj("Splash", graphic.transform, active: false).AddComponent<SpriteRenderer>().sharedMaterial = new Material("splash");
        Paddle paddle = paddleGo.AddComponent<Paddle>();
        paddle.wallRight = right;
        paddle.growClip = new AudioClip("grow");
        paddle.shrinkClip = new AudioClip("shrink");
        gm.paddle = paddle;
        // The first ball is placed at y = -4.15 and then parented, keeping its world position, so
        // it waits 0.35 above the paddle; after it, GM.LoseLife takes balls from the pool.
        Object.Instantiate(ballPrefab, new Vector3(0f, -4.15f, 0f), Quaternion.identity).transform.SetParent(paddleGo.transform);

        LevelGenerator generator = Obj("LevelGenerator").AddComponent<LevelGenerator>();
        // Character i selects brickPrefabs[i], so this string must stay in step with the array
        // built in Setup.
        generator.keys = "123rixybpucf";
        generator.prefabs = brickPrefabs;
    }

    // ---- Commands ----

    static void Press(float dx)
    {
        // Pointer down at the screen centre, optionally ten moves, then up, with Engine.Frame
        // after each step.
        Engine.PointerDown(screenCentre);
        Engine.Frame();
        // Ten equal steps of dx/10 pixels: dx = 200 moves to 20, 40, up to 200 right of centre. dx
        // = 0 skips the moves, which makes the tap.
        for (int i = 1; dx != 0 && i <= 10; i++)
        {
            Engine.PointerMove(screenCentre + new Vector3(dx * i / 10f, 0f, 0f));
            Engine.Frame();
        }
        Engine.PointerUp();
        Engine.Frame();
    }

    /// <summary>Runs one command and answers with the status line, or with the playfield for show.</summary>
    public static string Do(string command)
    {
        // Only the first two words count; further words are ignored, and a command with no
        // argument gets "0".
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "0";
        Transition tr = Transition.instance;
        GameController gc = GameController.instance;
        // Read before the switch, so the guards below test the UI as it was when the command
        // arrived.
        bool menuUp = tr.menuUIGo.activeSelf, endPanelUp = tr.gameoverPanel.gameObject.activeSelf;
        switch (words[0])
        {
            case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "tap": Press(0f); break;
            case "drag": Press(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            // Follows the clicks a player makes: open the level select, then press a level's cell;
            // PlayLevel ignores a locked level, or any level while one is starting. A command
            // whose guard fails falls to default.
            case "level" when menuUp:
                gc.Click();
                tr.levelSelectPanel.Show();
                gc.Click();
                tr.lc.PlayLevel(int.Parse(arg));
                break;
            case "restart" when endPanelUp: gc.Click(); gc.RestartLevel(); break;
            case "next" when endPanelUp: gc.Click(); gc.ToNextLevel(); break;
            case "menu" when endPanelUp: gc.Click(); gc.IsGameOver = true; break;
            // music needs an argument of on or off; anything else, including none (arg "0"), falls
            // to default.
            case "music" when arg == "off": gc.Click(); SoundManager.instance.StopBackground(); break;
            case "music" when arg == "on": gc.Click(); SoundManager.instance.PlayAll(); break;
            // Matches only while a ShareApp exists, which only the Main scene builds.
            case "share" when Object.FindObjectOfType<ShareApp>() is ShareApp share: gc.Click(); share.shareText(); break;
            // The banner is reached through a GUI button named showbanner rather than a direct
            // call.
            case "banner": Engine.ClickGUI("showbanner"); Engine.Frame(); break;
            case "pause": Engine.Pause(true); break;
            case "resume": Engine.Pause(false); break;
            case "show": return Show();
            // The unknown command is echoed with the current status, and nothing runs.
            default: return "no such command or button here: " + command.Trim() + "\n" + Status();
        }
        return Status();
    }

    /// <summary>The scene, the UI that is up, the level's texts, the save's state, and balls and pickups.</summary>
    public static string Status()
    {
        Transition tr = Transition.instance;
        GameController gc = GameController.instance;
        // Each entry names a UI object; only those active in the hierarchy are listed, so a panel
        // under an inactive parent is left out.
        var ui = new[] { ("loading", tr.loadingImage.gameObject), ("menu", tr.menuUIGo), ("levels", tr.levelSelectPanel.gameObject), ("level", tr.LevelUIGO), ("end panel", tr.gameoverPanel.gameObject), ("win", tr.winGO.gameObject) }
            .Where(u => u.Item2.activeInHierarchy).Select(u => u.Item1);
        string best = string.Join(" ", gc.levels.Select(l => l.level + ":" + gc.GetScore(l.level)));
        string status = $"scene={SceneManager.GetActiveScene().name} ui=[{string.Join(", ", ui)}] score={tr.scoreText[0].text} lives={tr.livesText[0].text} bricks={tr.bricksText[0].text} unlocked={gc.Level} best=[{best}]";
        GM gm = GM.instance;
        // GM exists only in the Level scene, so balls and pickups appear only there; balls are
        // split into those in play and those waiting.
        if (gm != null)
            status += $" balls={gm.balls.Count(b => b.ballInPlay)}+{gm.balls.Count(b => !b.ballInPlay)} waiting pickups={gm.powerupsCount}";
        return status;
    }

    /// <summary>The playfield as text, half a unit a character: bricks by kind or strength
    /// (# unbreakable, b bomb, r rounded, i iron, m mover, p power-up), o ball, @ fire ball,
    /// c caged ball, * pickup, = paddle, | wall.</summary>
    public static string Show()
    {
        if (GM.instance == null)
            return "no playfield in scene " + SceneManager.GetActiveScene().name;
        // Fifteen columns of half a unit cover x from -3.75 to 3.75, and 24 rows cover y from 5.75
        // down to -6.25; columns 0 and 14 are drawn as walls.
        const int rows = 24, cols = 15;
        char[,] grid = new char[rows, cols];
        for (int r = 0; r < rows; r++)
            for (int c = 0; c < cols; c++)
                grid[r, c] = c == 0 || c == cols - 1 ? '|' : ' ';
        void Put(float x, float y, char ch)
        {
            // World to cell: x = 0, y = -4.5 gives c = floor(3.75 / 0.5) = 7 and r = floor(10.25 /
            // 0.5) = 20. Points outside the grid or on the wall columns are dropped.
            int c = (int)Math.Floor((x + 3.75f) / 0.5f), r = (int)Math.Floor((5.75f - y) / 0.5f);
            if (r >= 0 && r < rows && c > 0 && c < cols - 1)
                grid[r, c] = ch;
        }
        foreach (Bricks b in GM.instance.bricks.Concat(GM.instance.notBreackableBricks))
        {
            Vector3 p = b.transform.position;
            // Order matters: an iron brick also has strength 3 but shows as i, and each special
            // kind is checked before the strength digit.
            char ch = !b.breakable ? '#' : b.bomb ? 'b' : b.rounded ? 'r' : b.iron ? 'i' : b.mover ? 'm' : b.PowerupABS ? 'p' : (char)('0' + b.strength);
            // A brick is 1 unit, two characters: one at x = -2, y = 4.5 fills columns 3 and 4 of
            // row 2.
            Put(p.x - 0.25f, p.y, ch);
            Put(p.x + 0.25f, p.y, ch);
        }
        // Cells are filled every half unit across the paddle's collider bounds; bounds from -1 to
        // 1 give x = -0.75, -0.25, 0.25 and 0.75, four '=' characters.
        Bounds paddle = GM.instance.paddle.paddleGraphic.GetComponent<BoxCollider>().bounds;
        for (float x = paddle.min.x + 0.25f; x < paddle.max.x; x += 0.5f)
            Put(x, paddle.center.y, '=');
        // Pickups and balls are drawn after bricks and paddle, so they overwrite them where they
        // share a cell.
        foreach (PowerupController p in Object.FindObjectsOfType<PowerupController>())
            Put(p.transform.position.x, p.transform.position.y, '*');
        foreach (Ball b in Object.FindObjectsOfType<Ball>())
            Put(b.transform.position.x, b.transform.position.y, b.cagedBall ? 'c' : b.FireBall ? '@' : 'o');
        StringBuilder sb = new StringBuilder();
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < cols; c++)
                sb.Append(grid[r, c]);
            sb.AppendLine();
        }
        return sb.ToString() + Status();
    }
}
