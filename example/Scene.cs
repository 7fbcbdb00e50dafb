// The host's part: what Unity's scene and prefab files would hold for this game, built as plain objects
// with the game's own scripts and the inspector values their code reads. Art and sound are blank
// placeholders. The scenes the code loads by name (backgrounds, music tracks) are registered as builders.
using System;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// Sets both how many Music scenes RegisterScenes registers and how many names Build puts in
    /// musicTrackScene, so each name the game is given, "Music0" to "Music14", has a builder.
    /// </summary>
    public const int MusicTracks = 15;

    // A placeholder quad: a renderer with a blank texture and a mesh; clickable ones carry a collider.
    public static GameObject Quad(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, float size = 1, bool clickable = false)
    {
        var go = Host.Create(name, parent);
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localScale = new Vector3(size, size, size);
        // Each quad gets a new Material and Texture2D of its own, so changing one quad's texture
        // leaves every other quad as it was.
        Host.Add<Renderer>(go).material = new Material { mainTexture = new Texture2D() };
        Host.Add<MeshFilter>(go);
        // Only quads made with clickable set get a Collider: the buttons, the OK quads, the
        // reached level buttons, the hint object and some of the upsell's parts.
        if (clickable) Host.Add<Collider>(go);
        return go;
    }

    static GameObject Message(string name)
    {
        var dialog = Dialog(name);
        // The dialog is then marked a prefab, so Host.Load leaves it alone when it clears a
        // scene's root objects.
        Add<RespondToOKCustom>(dialog);
        return Prefab(dialog);
    }

    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = Host.Add<T>(go);
        // The setter runs straight after the component is attached, before any Step or Load calls
        // Awake, so inspector values are in place when the script's Awake and Start read them.
        set?.Invoke(c);
        return c;
    }

    static exSpriteFont Text(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = Quad(name, parent, x, y);
        // ScoreNumber and exSpriteFont share the quad; Player.Counter reads this exSpriteFont's
        // text, finding the quad by the name given here (Time, Score or Level).
        Add<ScoreNumber>(go);
        return Add<exSpriteFont>(go);
    }

    static GameObject Button(string name, Transform parent, float x, float y, float z, string funcCall)
    {
        // Every button is a clickable quad of size 0.1; FuncCall is given a method name as a
        // string, such as "StartGame" for PlayButton.
        var go = Quad(name, parent, x, y, z, 0.1f, true);
        Add<InGameButton>(go, b => b.FuncCall = funcCall);
        return go;
    }

    // A dialog whose OK button tells its root (OnOKClicked); Message adds the script that closes it.
    public static GameObject Dialog(string name, Transform parent = null, float okY = -0.3f)
    {
        var root = Quad(name, parent, 0, 0, 0, 0.5f);
        // The OK quad is a child at (0, okY), 0.1 nearer the camera in z than the root; Build
        // passes 0.5 for LevelComplete, where the default is -0.3.
        Add<OKButton>(Quad("OK", root.transform, 0, okY, -0.1f, 0.3f, true));
        return root;
    }

    /// <summary>Builds the game's scene and registers the scenes it loads; Analytics asks the game's server at serverUrl.</summary>
    public static MainGame Build(string serverUrl)
    {
        // Scenes are registered before anything else, because Host.Load only logs a build-settings
        // error and builds nothing for a name it has no builder for.
        RegisterScenes();

        var camera = Host.Create("Main Camera");
        camera.transform.position = new Vector3(-4.5f, 0.5f, -30);   // dialogs come up at its z + 30, in front of the rest
        Add<Camera>(camera);
        Add<AudioSource>(camera);
        Add<GUIChecks>(camera);
        Add<CameraMove>(camera);
        // Fader's two quads are children of the camera, at local z 1 and 1.5, so they go wherever
        // the camera goes.
        Add<Fader>(camera, f => { f.FaderGO = Quad("Fader", camera.transform, 0, 0, 1); f.LoadSign = Quad("LoadSign", camera.transform, 0, -0.3f, 1.5f, 0.1f); });

        Add<Globals>(Host.Create("Globals"));
        var chartBoost = Add<ChartBoostJS>(Host.Create("ChartBoost"));
        // AnalyticURL and InEditorURL both get the GameServer's address, which already ends in
        // "?", so whichever of the two the script uses reaches the local server.
        var analytics = Add<Analytics>(Host.Create("Analytics"), p => { p.ChartBoostScript = chartBoost; p.AnalyticURL = p.InEditorURL = serverUrl; });

        var main = Host.Create("MainGame");
        Add<AudioSource>(main);
        var game = Add<MainGame>(main);
        // Background(25) finds this object again by the name "IAP", for the upsell's
        // RestoreButton.
        Add<IAP>(Host.Create("IAP"), iap => { iap.mainGame = game; iap.RestoreSuccess = Message("RestoreSuccess"); iap.RestoreFail = Message("RestoreFail"); });

        // title menu
        Button("PlayButton", null, -4.5f, 0.45f, 5, "StartGame");
        Button("OptionsButton", null, -4.5f, 0.3f, 5, "ViewOptions");
        Button("CreditsButton", null, -4.3f, 0.3f, 5, "ViewCredits");
        Button("MoreGamesButton", null, -4.7f, 0.3f, 5, "ViewMoreGames");

        var pause = Host.Create("PauseMenu");
        // Each name is used both as FuncCall and, with "Button" appended, as the object's name;
        // the buttons stack from y 0.8 down in steps of 0.15, so Quit sits at 0.2.
        string[] pauseCalls = { "ResumeGame", "Restart", "ViewInstructions", "ViewOptions", "Quit" };
        for (int i = 0; i < pauseCalls.Length; i++)
            Add<SlideInOut>(Button(pauseCalls[i] + "Button", pause.transform, 0.5f, 0.8f - i * 0.15f, 4, pauseCalls[i]));
        // This must stay after the loop, since it finds the button by the name the loop gave it;
        // with no such object Find gives null and Host.Add fails on it.
        Add<ClickOnEscapePressed>(GameObject.Find("ResumeGameButton"));

        var levelComplete = Dialog("LevelComplete", null, 0.5f);   // MainGame puts its root at the screen's foot
        // One SlideInOut on the root is shared: the same instance is handed to both
        // LevelCompletedScript and LevelCompleteManager.
        var lcSlider = Add<SlideInOut>(levelComplete);
        Add<LevelCompletedScript>(levelComplete, s => s.Slider = lcSlider);
        Add<LevelCompleteManager>(levelComplete, m =>
        {
            m.Slider = lcSlider;
            // Each label is its own child quad with an exSpriteFont, named after the field that
            // holds it.
            m.Title = Add<exSpriteFont>(Quad("Title", levelComplete.transform));
            m.TimeTaken = Add<exSpriteFont>(Quad("TimeTaken", levelComplete.transform));
            m.Remaining = Add<exSpriteFont>(Quad("Remaining", levelComplete.transform));
            m.LevelScore = Add<exSpriteFont>(Quad("LevelScore", levelComplete.transform));
            m.ItemsMatched = Add<exSpriteFont>(Quad("ItemsMatched", levelComplete.transform));
            m.Matched4 = Add<exSpriteFont>(Quad("Matched4", levelComplete.transform));
            m.Matched5 = Add<exSpriteFont>(Quad("Matched5", levelComplete.transform));
        });

        var help = Dialog("Help");
        // Help's OK is handled by HelpRespondToOK; only Message adds RespondToOKCustom.
        Add<HelpRespondToOK>(help);

        game.musicTrackScene = new string[MusicTracks];
        // These are the same names RegisterScenes registers, built from the same MusicTracks
        // count.
        for (int i = 0; i < MusicTracks; i++) game.musicTrackScene[i] = "Music" + i;
        game.cameraScript = (CameraMove)camera.GetComponent(typeof(CameraMove));
        game.CameraObject = camera;
        // Prefab keeps these templates out of Host.Load's clearing of root objects; LoadingObject
        // and WaitObject are instead live children of the camera, at local z 2.
        game.snowParticlesPrefab = Prefab(Quad("Snow"));
        game.LoadingObject = Quad("Loading", camera.transform, 0, 0, 2, 0.2f);
        game.LevelComplete = Prefab(levelComplete);
        game.HelpObject = Prefab(help);
        game.PauseMenu = pause;
        game.PaySuccess = Message("PaySuccess");
        game.PayFail = Message("PayFail");
        game.WaitObject = Quad("Wait", camera.transform, 0, 0, 2, 0.2f);
        game.ChartBoostScript = chartBoost;
        game.analytics = analytics;
        // LevelSelect, both boards and the other prefabs are whole trees, and Host.Copy clones a
        // prefab together with all its children.
        game.LevelSelect = Prefab(LevelSelect());
        game.SDGameBoardPrefab = Prefab(Board("SDGameBoard"));
        // The SD and HD boards are built by the same code and differ only in the root's name.
        game.HDGameBoardPrefab = Prefab(Board("HDGameBoard"));
        // These clips play nothing, but the fields are not null.
        game.GlobalClickSound = new AudioClip();
        game.HoHoHo = new AudioClip();
        return game;
    }

    static GameObject Prefab(GameObject go) => Host.Prefab(go);

    /// <summary>The splash the game starts with (IntroScreenScript): it loads "damo", the bouncing logo
    /// (MainIntroScript), which loads "level2", the game's scene built by Build.</summary>
    public static IntroScreenScript Intro(string serverUrl)
    {
        // The game's scene is built only when "level2" is loaded, not now; each such load runs
        // Build again, which also registers the scenes anew.
        Host.Register("level2", () => Build(serverUrl));
        Host.Register("damo", () =>
        {
            var cam = Host.Create("LoadCam");
            cam.transform.position = new Vector3(0.5f, 0.5f, -10);
            Add<Camera>(cam);
            Add<Fader>(cam, f => f.FaderGO = Quad("Fader", cam.transform, 0, 0, 1));
            var loading = Quad("LoadingScreen");
            Add<DontDestroyOnLoad>(loading);
            var logo = Quad("Logo", null, 0.5f, 0.5f, 5);
            Add<AudioSource>(logo);
            // The logo's script gets the loading screen as a prefab, the LoadCam camera and two
            // blank clips.
            Add<MainIntroScript>(logo, m => { m.cam = cam; m.LoadingScreen = Prefab(loading); m.boomsound = new AudioClip(); m.endSound = new AudioClip(); });
        });
        // The splash scene's camera carries only a Camera, with no Fader.
        Add<Camera>(Host.Create("SplashCam"));
        var splash = Host.Create("Splash");
        Add<AudioSource>(splash);
        Add<DontDestroyOnLoad>(splash);
        var loadingSign = Quad("LoadingSign", splash.transform);
        return Add<IntroScreenScript>(splash, i =>
        {
            i.GraphicObject = Quad("SplashGraphic", splash.transform);
            i.Root = i.GraphicObject;
            i.LoadingScreen = loadingSign;
            i.theTexture = new Texture2D();
            i.HomeURL = "games.example";
            i.serverURL = "cdn.games.example";
            i.secureURL = "secure.games.example";
            i.FakeUrl = "file:///";
        });
    }

    static GameObject LevelSelect()
    {
        var root = Host.Create("LevelSelect");
        // Every variant carries an exSpriteFont, because Player.LevelButton finds a level's button
        // by matching that text against the level number.
        GameObject LevelButton(string name, bool reached = true)
        {
            var b = Quad(name, null, 0, 0, 0, 1, reached);
            if (reached) Add<LevelSelectButton>(b);   // a locked level's button shows its number and takes no tap
            Add<LevelSelectButtonText>(b);
            Add<exSpriteFont>(b);
            return Prefab(b);
        }
        Add<LevselectGenerate>(root, l =>
        {
            l.prefab = LevelButton("Visited");
            l.prefabSpecial = LevelButton("VisitedSpecial");
            l.prefabunvisited = LevelButton("Unvisited", false);
            l.prefabunvisitedSpecial = LevelButton("UnvisitedSpecial", false);
            l.SparklePrefab = Prefab(Quad("Sparkle"));
            // The Map quad is the bkg, at local z 1 under the root; Player.LevelButton looks for
            // the level buttons among this object's children.
            l.bkg = Quad("Map", root.transform, 0, 0, 1);
            l.LevelText = Add<exSpriteFont>(Quad("LevelText", root.transform, 0, 0.4f));
        });
        return root;
    }

    static GameObject Board(string name)
    {
        var root = Host.Create(name);
        var board = Add<GameBoard>(root);
        // Every public AudioClip field of GameBoard, whatever its name, gets its own blank clip by
        // reflection, so no clip field is left null.
        foreach (var f in typeof(GameBoard).GetFields())
            if (f.FieldType == typeof(AudioClip)) f.SetValue(board, new AudioClip());
        var t = root.transform;
        board.boardObject = Quad("Board", t, 0.5f, 0.5f, 11);
        Add<SlideInOut>(Host.Create("GameBoardSlider", t), s => s.StartHidden = false);
        board.SidebarScroller = Quad("Sidebar", t, 0, 0.5f, 5);
        Add<SlideInOutH>(board.SidebarScroller);
        var timer = Quad("Timer", board.SidebarScroller.transform, 0, 0.2f);
        board.timerObject = Add<Timer>(timer);
        // Time's text is kept in no field; Player.Counter finds it by name, as it does Score and
        // Level.
        Text("Time", board.SidebarScroller.transform, 0, 0.1f);
        board.scoreCounter = Text("Score", board.SidebarScroller.transform, 0, 0).gameObject;
        board.levelCounter = Text("Level", board.SidebarScroller.transform, 0, -0.1f).gameObject;
        board.relaxedObject = Quad("Relaxed", board.SidebarScroller.transform, 0, 0.2f);
        // The cursor starts at local y -10, off the board, as the hint object does.
        Add<BasicTile3DNoAnim>(Quad("Cursor", t, 0, -10, 9));
        board.BorderMaterial = new Material();
        board.TargetObjects = new GameObject[3];
        board.TargetText = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Three target rows run down the sidebar: an icon at x -0.05 and its text at 0.05, at
            // y -0.2, -0.28 and -0.36.
            board.TargetObjects[i] = Quad("Target" + i, board.SidebarScroller.transform, -0.05f, -0.2f - i * 0.08f);
            board.TargetText[i] = Text("TargetText" + i, board.SidebarScroller.transform, 0.05f, -0.2f - i * 0.08f).gameObject;
        }
        var magic = Quad("MagicCounter", board.SidebarScroller.transform, 0, 0.35f);
        var magicSprites = Host.Create("MagicSprites", magic.transform);
        Add<Renderer>(magicSprites);
        board.magicScript = Add<MagicScript>(magic, m =>
        {
            m.spriteManager = Add<LinkedSpriteManager>(magicSprites);
            m.topObject = Quad("MagicTop", magic.transform);
            m.bottomObject = Quad("MagicBottom", magic.transform);
            m.Sparkles = Quad("MagicSparkles", magic.transform);
        });

        var spriteLayer = Host.Create("SpriteLayer");
        Add<Renderer>(spriteLayer);
        Add<LinkedSpriteManager>(spriteLayer);
        // GameBoard gets only this template of the sprite layer, never the live object.
        board.SpriteManagerPrefab = Prefab(spriteLayer);
        for (int i = 0; i < GameBoard.numSpriteLayers; i++)
        {
            // i runs over numSpriteLayers entries of spriteMaterials and zorder, so both arrays
            // must already be at least that long on a new GameBoard; layer 0 sits at z 9, layer 1
            // at 8.9, layer 2 at 8.8.
            board.spriteMaterials[i] = new Material { mainTexture = new Texture2D() };
            board.zorder[i] = 9 - i * 0.1f;
        }

        var tile = Quad("Tile");
        // The tile prefab carries BasicTile3D, with a match-sparks prefab of its own, and
        // GlowTile3D.
        Add<BasicTile3D>(tile, b => b.onMatchedParticles = Prefab(Quad("MatchSparks")));
        Add<GlowTile3D>(tile);
        board.tile = Prefab(tile);
        board.tileBackground = Prefab(Tile<BasicTile3DNoAnim>("TileBackground"));
        board.BorderObject = Prefab(Tile<BasicTile3DNoAnim>("Border"));
        board.RedBorder = Prefab(Tile<BasicTile3DFixedScale>("RedBorder"));
        var glow = Quad("Glow");
        Add<GlowRotate>(glow);
        board.GlowParticle = Prefab(glow);
        var magicParticles = Quad("MagicParticles");
        Add<MoveToTarget>(magicParticles);
        board.MagicParticles = Prefab(magicParticles);
        var egg = Quad("EggAnim");
        Add<BasicTile3D>(egg);
        board.Egg = Prefab(egg);
        var score = Quad("ScoreSprite");
        Add<exSpriteFont>(score);
        Add<ScoreFader>(score);
        board.scoreSprite = Prefab(score);
        // Each name must be a public field of GameBoard: GetField gives null for any other name,
        // and SetValue on null throws and stops Build.
        foreach (var f in new[] { "MatchParticles", "PlayObject", "WellDoneObject", "DoubleBonusObject", "CrackerParticle", "LightningParticle", "CloverParticle", "SunSmallParticle", "SunLargeParticle", "NoMoreMoves", "TimeUpPrefab" })
            typeof(GameBoard).GetField(f).SetValue(board, Prefab(Quad(f)));
        board.HintObject = Prefab(HintObject());
        return root;
    }

    static GameObject Tile<T>(string name) where T : MonoBehaviour
    {
        var go = Quad(name);
        Add<T>(go);
        return go;
    }

    static GameObject HintObject()
    {
        var root = Quad("HintObject", null, 0.5f, -10, 4.8f, 1, true);   // off the board until HintManager shows it
        Add<HintManager>(root, h =>
        {
            // HintRoot holds the move arrow; the box and the short and long arrows hang from the
            // root, and each font sits on the part it labels.
            h.RootObject = Quad("HintRoot", root.transform);
            h.HintBox = Quad("HintBox", root.transform);
            h.moveArrow = Quad("MoveArrow", h.RootObject.transform);
            h.ShortArrow = Quad("ShortArrow", root.transform);
            h.LongArrow = Quad("LongArrow", root.transform);
            h.HintTitle = Add<exSpriteFont>(Quad("HintTitle", h.HintBox.transform));
            h.HintText = Add<exSpriteFont>(Quad("HintText", h.HintBox.transform));
            h.ArrowText = Add<exSpriteFont>(Quad("ArrowText", h.ShortArrow.transform));
            h.ArrowText2 = Add<exSpriteFont>(Quad("ArrowText2", h.LongArrow.transform));
        });
        return root;
    }

    static void RegisterScenes()
    {
        for (int i = 0; i <= 26; i++)
        {
            // The copy is needed because the lambdas run later, in Host.Load, and C# shares one i
            // across a for loop; without it every builder would see 27.
            int id = i;
            Host.Register("Background" + id, () => Background(id));
        }
        // Both Android names build Background(25), the upsell.
        Host.Register("Background26_android", () => Background(25));
        Host.Register("Background26_androidtablet", () => Background(25));
        for (int i = 0; i < MusicTracks; i++)
            Host.Register("Music" + i, () =>
            {
                var track = Host.Create("MusicTrack");
                Add<AudioSource>(track);
                Add<MusicScript>(track);
            });
    }

    static void Background(int id)
    {
        var bkg = Quad("BKG", null, 0, 0, 0, 1);
        // The 1.3333334 by 1 backdrop matches the 4:3 shape of the 1024x768 screen that Host.Reset
        // sets.
        bkg.transform.localScale = new Vector3(1.3333334f, 1, 1);
        if (id == 24)
        {
            // The title intro: its animation ends by removing it, which MainGame.Start waits for.
            var intro = Quad("StartIntro", null, 0, 0, 3);
            // Destroy with a delay of 3 removes it three seconds of game time after this scene is
            // built.
            UnityEngine.Object.Destroy(intro, 3);
        }
        if (id == 21)
            Add<RespondToOKCustom>(Dialog("GameCompleteScreen", bkg.transform), r => r.functionCall = "GameCompleteClosed");
        if (id == 25)
        {
            // The upsell: MainGame waits until its background is closed (OK).
            Add<OKButton>(Quad("OK", bkg.transform, 0, -0.3f, -0.1f, 0.1f, true));
            Add<RespondToOKUpsell>(bkg);
            // The IAP object is looked up while this scene is built, so Build must already have
            // run; if no IAP object exists, TargetObject is null.
            Add<InGameButton>(Quad("RestoreButton", bkg.transform, 0.2f, -0.3f, -0.1f, 0.1f, true), b => { b.TargetObject = GameObject.Find("IAP"); b.FuncCall = "RestorePurchases"; });
            Add<LITETag>(Quad("LiteTag", bkg.transform, 0, 0.3f, -0.1f, 0.1f));
            Add<HDTag>(Quad("HDTag", bkg.transform, 0.1f, 0.3f, -0.1f, 0.1f));
            // DemoOK is given a movement of 0.1 along x.
            Add<DemoOKMove>(Quad("DemoOK", bkg.transform, -0.2f, -0.3f, -0.1f, 0.1f), d => d.movement = new Vector3(0.1f, 0, 0));
            var moreGames = Quad("MoreGames", bkg.transform, -0.3f, -0.3f, -0.1f, 0.1f, true);
            // MoreGames carries both DestroyMGButton and an InGameButton that names ViewMoreGames.
            Add<DestroyMGButton>(moreGames);
            Add<InGameButton>(moreGames, b => b.FuncCall = "ViewMoreGames");
        }
        if (id == 22)
        {
            // The credits' text scrolls; their OK stays on the screen.
            var credits = Dialog("CreditsScreen", bkg.transform);
            var text = Quad("CreditsText", credits.transform);
            Add<CreditScroller>(text, c => c.scrollSpeed = 0.1f);
            Add<TextMesh>(text);
            Add<CreditsScript>(text);
            Add<RespondToOKCustom>(credits, r => r.functionCall = "CreditsClosed");
        }
        if (id == 23)
        {
            var options = Dialog("OptionsScreen", bkg.transform);
            Add<RespondToOK>(options);
            string[] prefs = { "MusicEnabled", "SFXEnabled", "TipsEnabled", "TimedMode", "TabletEnabled" };
            string[] calls = { "ToggleMusic", "ToggleSFX", "ToggleTips", "ToggleTimed", "ToggleTablet" };
            // prefs and calls pair up by index, so both arrays must keep the same length and
            // order; the toggles sit at x -0.3, -0.15, 0, 0.15 and 0.3, each starting with value
            // true and its own on and off textures.
            for (int i = 0; i < prefs.Length; i++)
            {
                int k = i;
                Add<TogglePreferenceButton>(Quad(prefs[k] + "Toggle", options.transform, -0.3f + k * 0.15f, 0.2f, -0.1f, 0.1f, true),
                    b => { b.preferenceName = prefs[k]; b.MainGameFunction = calls[k]; b.value = true; b.OnTexture = new Texture2D(); b.OffTexture = new Texture2D(); });
            }
        }
    }
}
