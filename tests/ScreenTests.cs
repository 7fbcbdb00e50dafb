/*
 * Covers the screens around play and the small behaviour scripts. Most tests add a component to a
 * quad in a running scene, step simulated time, then check transforms, flags, textures, the sound
 * count or the log. Tests start from a fresh title through Play.Title, which resets the host and
 * sets the screen size; intro tests instead reset the host and build the intro scene themselves.
 * Assert.Null on GameObject.Find means no object has that name, and Assert.False on a held object
 * means it has been destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 2: the splash, the logo intro and the loading screen.
public class IntroTests
{
    [Fact]
    public void SplashLoadsTheLogoIntroThenTheGame()
    {
        Host.Reset();
        Scene.Intro(Play.NoServer);
        // Ten-second bounds cover each intro stage; by the time the logo appears the splash camera
        // is gone.
        Play.Until(() => GameObject.Find("Logo"), 10);
        Assert.Null(GameObject.Find("SplashCam"));
        Play.Until(() => GameObject.Find("MainGame"), 10);
        Host.Run(0.5f);
        Assert.Null(GameObject.Find("Splash"));
        Assert.Null(GameObject.Find("Logo"));
        // While the game loads, the loader is parented to the main camera; the test then waits up
        // to 20 s for it to go and for the background id to reach 20.
        Assert.Equal(Camera.main.transform, MainGame.loader.transform.parent);
        Play.Until(() => MainGame.BackgroundID == 20 && !MainGame.loader, 20);
        Play.NoErrors();
    }

    [Fact]
    public void AWebPageOutsideTheGamesSitesIsPirated()
    {
        Host.Reset();
        // With a page address outside the game's sites, six seconds is enough for the intro to set
        // isPirated and remove both the splash and the logo.
        Host.SetWebPage("http://copies.example/springbonus.html");
        Scene.Intro(Play.NoServer);
        Host.Run(6);
        Assert.True(IntroScreenScript.isPirated);
        Assert.Null(GameObject.Find("Splash"));
        Assert.Null(GameObject.Find("Logo"));
    }

    [Fact]
    public void AWebPageOnTheGamesSiteLoads()
    {
        Host.Reset();
        Host.SetWebPage("http://games.example/springbonus.html");
        Scene.Intro(Play.NoServer);
        Play.Until(() => GameObject.Find("Logo"), 10);
        Assert.False(IntroScreenScript.isPirated);
    }

    [Fact]
    public void ATapSkipsTheLogoIntro()
    {
        Host.Reset();
        Scene.Intro(Play.NoServer);
        Play.Until(() => GameObject.Find("Logo"), 10);
        // A press and a release half a second apart at one screen point; the game object appearing
        // shows the logo intro was skipped.
        Host.Mouse(10, 10, true);
        Host.Run(0.5f);
        Host.Mouse(10, 10, false);
        Assert.True(GameObject.Find("MainGame"));
    }

    [Fact]
    public void TheFaderDimsBrightensAndFades()
    {
        Play.Title();
        var fader = Play.Get<Fader>("Main Camera");
        // Dim moves the fader quad to local y 0 with target alpha 0.25, Bright moves it to y -100,
        // and FadeOut targets full alpha and shows the load sign.
        MainGame.Dim();
        Host.Run(1);
        Assert.Equal(0.25f, fader.TargetAlpha);
        Assert.Equal(0, fader.FaderGO.transform.localPosition.y);
        MainGame.Bright();
        Host.Run(1);
        Assert.Equal(-100, fader.FaderGO.transform.localPosition.y);
        MainGame.FadeOut();
        Host.Run(1);
        Assert.Equal(1, fader.TargetAlpha);
        Assert.True(fader.LoadSign.active);
    }
}

// Job 16: taps and keys on buttons.
public class ButtonTests
{
    /// <summary>
    /// Makes a button quad at a fixed spot and reparents it when a parent is passed, so later local
    /// positions are relative to that parent.
    /// </summary>
    static GameObject Button(string name, Transform parent = null)
    {
        var go = Scene.Quad(name, null, -4.5f, 0.9f, 1, 0.1f, true);
        if (parent) go.transform.parent = parent;
        return go;
    }

    [Fact]
    public void OkSendsItsEventToItsTargetOrItsParentOrTellsTheParentOk()
    {
        Play.Title();
        var fader = Play.Get<Fader>("Main Camera");
        // Three routes are checked in turn. An explicit SendMessageTo target gets the event. A
        // button with no target under the camera sends it to its parent. Escape then closes a
        // dialog that has HelpRespondToOK.
        var toTarget = Host.Add<OKButton>(Button("ToTarget"));
        toTarget.@event = "Dim";
        toTarget.SendMessageTo = GameObject.Find("Main Camera");
        Host.Tap(toTarget.gameObject);
        Host.Run(0.5f);
        Assert.Equal(0.25f, fader.TargetAlpha);

        var toParent = Host.Add<OKButton>(Button("ToParent", Camera.main.transform));
        toParent.@event = "FadeOut";
        toParent.transform.localPosition = new Vector3(0, 0.1f, 1);
        Host.Tap(toParent.gameObject);
        Host.Run(0.5f);
        Assert.Equal(1f, fader.TargetAlpha);

        var dialog = Scene.Dialog("Dialog");
        Host.Add<HelpRespondToOK>(dialog);
        Host.Run(0.1f);
        Host.PressKey("escape");
        Host.Run(0.5f);
        // Only the escape key was pressed, with no tap, yet the dialog is gone.
        Assert.False(dialog);
    }

    [Fact]
    public void AnInGameButtonCallsMainGameOnceWhenSingleClickAndATouchTaps()
    {
        Play.Title();
        var button = Host.Add<InGameButton>(Button("Once"));
        // PlayClick is called on MainGame by name; each call adds one to the audio one-shot count,
        // which stands as the call counter here.
        button.FuncCall = "PlayClick";
        button.SingleClick = true;
        Host.Run(0.1f);
        int clicks = MainGame._audioContext.oneShots;
        // A tap, then a touch on the same spot 1.5 s later; with SingleClick the count rises by
        // one in total.
        Host.Tap(button.gameObject);
        Host.Run(1.5f);
        var touch = Host.ScreenPoint(button.transform.position);
        Host.Touch(touch.x, touch.y, TouchPhase.Began);
        Host.Run(1.5f);
        Assert.Equal(clicks + 1, MainGame._audioContext.oneShots);
        button.SingleClick = false;
        // Clearing SingleClick and lastClicked lets the next touch call again, making two calls in
        // all.
        button.lastClicked = 0;
        Host.Touch(touch.x, touch.y, TouchPhase.Began);
        Host.Run(1.5f);
        Assert.Equal(clicks + 2, MainGame._audioContext.oneShots);
    }

    [Fact]
    public void AClickResponderPassesTheTapToADestroyOnClick()
    {
        Play.Title();
        var target = Scene.Quad("Target");
        Host.Add<OnClickDestroy>(target);
        // The responder passes its tap to the target, whose OnClickDestroy removes it; the test
        // also expects the fader at full alpha afterwards.
        Host.Add<OnClickResponder>(Button("Responder")).TargetObject = target;
        Host.Run(0.1f);
        Host.Tap(GameObject.Find("Responder"));
        Host.Run(1);
        Assert.False(target);
        Assert.Equal(1, Play.Get<Fader>("Main Camera").TargetAlpha);
    }

    [Fact]
    public void EscapeInThePauseMenuPressesResume()
    {
        Play.Level(201);
        // The first escape opens the pause menu and the second acts as Resume, which also unpauses
        // the board.
        Host.PressKey("escape");
        Host.Run(2);
        Assert.True(MainGame.inPauseMenu);
        Host.PressKey("escape");
        Host.Run(1);
        Assert.False(MainGame.inPauseMenu);
        Assert.False(GameBoard.gamePaused);
    }

    [Fact]
    public void ClickedButtonsAnimateAndClick()
    {
        Play.Title();
        // Two separate textures let the assertions tell pressed from unpressed.
        var pressed = new Texture2D();
        var unpressed = new Texture2D();
        var textured = Host.Add<AnimateClickedButton>(Button("Textured"));
        textured.PressedTexture = pressed;
        textured.UnpressedTexture = unpressed;
        var growing = Host.Add<AnimateClickedButton1>(Button("Growing"));
        // Moved apart from the textured button so the two taps land on different quads.
        growing.transform.position = new Vector3(-4.3f, 0.9f, 1);
        Host.Add<PlayButtonBob>(growing.gameObject);
        Host.Run(0.1f);
        int clicks = MainGame._audioContext.oneShots;
        Host.Tap(textured.gameObject);
        // The pressed texture shows right after the tap, and the unpressed one is back within half
        // a second.
        Assert.Equal(pressed, textured.renderer.material.mainTexture);
        Host.Run(0.5f);
        Assert.Equal(unpressed, textured.renderer.material.mainTexture);
        float bob = growing.transform.localScale.x;
        Host.Tap(growing.gameObject);
        // On a tap the growing button moves toward the camera and returns to z 1 within a second.
        // With PlayButtonBob added, its scale has changed from the value read before the tap. Each
        // button plays one click, two in all.
        Assert.True(growing.transform.position.z < 1);
        Host.Run(1);
        Assert.Equal(1, growing.transform.position.z, 3);
        Assert.NotEqual(bob, growing.transform.localScale.x);
        Assert.Equal(clicks + 2, MainGame._audioContext.oneShots);
    }
}

// Job 17: layout to the screen and the device.
public class LayoutTests
{
    /// <summary>
    /// Adds a T to a new quad with the given name at x 0.3, or at the given x, with y 0.2 and z 5.
    /// </summary>
    static T On<T>(string name, float x = 0.3f) where T : Component => Host.Add<T>(Scene.Quad(name, null, x, 0.2f, 5));

    [Fact]
    public void ScalersFollowTheScreensAspect()
    {
        Play.Title();
        var v2 = On<AutoScaleToRatioV2>("V2");
        var zoom = On<AutoZoom>("Zoom");
        var halign = On<HAlign>("HAlign");
        halign.Position = 2;
        var tablet = On<TabletUIScaler>("TabletUI");
        var texture = On<Texture3D>("Texture3D");
        texture.texture = new Texture2D();
        texture.Scale = 2;
        var sidebar = On<SideBar>("SideBar");
        var playArea = On<PlayAreaResizer>("PlayArea");
        var parent = Scene.Quad("Parent", null, 0, 0, 0, 2);
        var inGame = On<GlobalScaleInGame>("InGame");
        inGame.transform.parent = parent.transform;
        Host.Run(0.1f);
        // At the title's default 1024×768 screen the test expects these values. The ratio and zoom
        // scalers give x scale 0.8, with zoom's y left at 1. HAlign at position 2 sits at x 0.6,
        // and the tablet UI scale is 0.6. Texture3D gives its own Scale of 2. The play area
        // matches SideBar's centre and width. The child under the parent built with 2 as its last
        // argument gets 0.5.
        Assert.Equal(0.8f, v2.transform.localScale.x, 3);
        Assert.Equal(0.8f, zoom.transform.localScale.x, 3);
        Assert.Equal(1f, zoom.transform.localScale.y, 3);
        Assert.Equal(0.6f, halign.transform.localPosition.x, 3);
        Assert.Equal(0.6f, tablet.transform.localScale.x, 3);
        Assert.Equal(2f, texture.transform.localScale.x, 3);
        Assert.Equal(SideBar.GameAreaCentreX, playArea.transform.position.x, 3);
        Assert.Equal(SideBar.GameAreaWidth, playArea.transform.localScale.x, 3);
        Assert.Equal(0.5f, inGame.transform.localScale.x, 3);
    }

    [Fact]
    public void EditorOnlyLayoutSwitchesItselfOffWhilePlaying()
    {
        Play.Title();
        var pixel = On<Pixelperfect>("Pixel");
        var scale = On<GlobalScale>("Scale");
        scale.Scale = new Vector3(2, 2, 2);
        // The clone keeps its Scale of 2, while both originals disable themselves once play runs.
        var copy = (GameObject)Object.Instantiate(scale.gameObject);
        Host.Run(0.1f);
        Assert.False(pixel.enabled);
        Assert.False(scale.enabled);
        Assert.Equal(2f, ((GlobalScale)copy.GetComponent(typeof(GlobalScale))).Scale.x);
    }

    [Fact]
    public void FollowersTrackTheCameraAndTheMagicCounter()
    {
        Play.Title();
        var nullRotation = On<NullRotation>("NullRotation");
        // After one 0.02 s step, NullRotation clears the 30° turn and takes the camera's x, and
        // CopyCameraRotation picks up the camera's 45°. AttachToObjectOnStart ends parented to
        // MagicCounter.
        nullRotation.transform.rotation = Quaternion.Euler(0, 0, 30);
        var copy = On<CopyCameraRotation>("Copy");
        copy.copy = Camera.main.gameObject;
        Camera.main.transform.Rotate(0, 0, 45);
        var attach = On<AttachToObjectOnStart>("Attach");
        Host.Step(0.02f);
        Assert.Equal(0f, nullRotation.transform.rotation.eulerAngles.z, 3);
        Assert.Equal(Camera.main.transform.position.x, nullRotation.transform.position.x, 3);
        Assert.Equal(45f, copy.transform.rotation.eulerAngles.z, 3);
        Assert.Equal(GameObject.Find("MagicCounter").transform, attach.transform.parent);
    }

    [Fact]
    public void ObjectsGoByPreferenceAndStayThroughASceneLoad()
    {
        Play.Title();
        var noTips = On<DisableOnPreference>("NoTips");
        noTips.Preference = "TipsEnabled";
        // Both objects read the TipsEnabled preference; the one with equals 1 is removed, while
        // the one with the default equals stays.
        noTips.equals = 1;
        On<DisableOnPreference>("Tips").Preference = "TipsEnabled";
        On<DontDestroyOnLoad>("Kept");
        Scene.Quad("Lost");
        // An empty scene registered under a name and loaded, to check that only the
        // DontDestroyOnLoad object survives.
        Host.Register("Empty", () => { });
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("NoTips"));
        Assert.True(GameObject.Find("Tips"));
        Application.LoadLevel("Empty");
        Assert.True(GameObject.Find("Kept"));
        Assert.Null(GameObject.Find("Lost"));
    }

    [Fact]
    public void PhoneAndTabletVariants()
    {
        // In portrait 480×800, TabletDestroy first moves from x 0.3 by 0.1 to 0.4 and takes the
        // given scale, then is removed. DestroyOnIphone objects are removed too, and HDTag sends
        // its object to y -1000.
        Play.Title(480, 800);
        var onPhone = On<TabletDestroy>("TabletDestroy");
        onPhone.Move = new Vector3(0.1f, 0, 0);
        onPhone.Scale = new Vector3(2, 2, 2);
        Host.Step(0.02f);
        Assert.Equal(0.4f, onPhone.transform.localPosition.x, 3);
        Assert.Equal(2f, onPhone.transform.localScale.x, 3);
        On<DestroyOnIphone>("NotOnPhone");
        On<HDTag>("HD");
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("TabletDestroy"));
        Assert.Null(GameObject.Find("NotOnPhone"));
        Assert.Equal(-1000, GameObject.Find("HD").transform.position.y);

        // At 720×480 the 0.1 move still applies and the object stays.
        Play.Title(720, 480);
        On<TabletDestroy>("TabletDestroy").Move = new Vector3(0.1f, 0, 0);
        Host.Run(0.1f);
        Assert.Equal(0.4f, GameObject.Find("TabletDestroy").transform.localPosition.x, 3);

        // At 1024×768 TabletDestroy removes its object and DestroyOnIphone keeps its own; HDTag
        // leaves y at 0.2.
        Play.Title(1024, 768);
        On<TabletDestroy>("TabletDestroy");
        On<DestroyOnIphone>("OnTablet");
        On<HDTag>("HD");
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("TabletDestroy"));
        Assert.True(GameObject.Find("OnTablet"));
        Assert.Equal(0.2f, GameObject.Find("HD").transform.position.y, 3);
    }

    [Fact]
    public void NookBuildsAndWideScreens()
    {
        // The flag is set in the before hook, after the scene is built and before the twelve title
        // steps run.
        Play.Title(1200, 768, before: () => Play.Get<Globals>("Globals")._NookBuild = true);
        var nook = On<NookAdjust>("Nook");
        nook.Move = new Vector3(0.1f, 0, 0);
        On<DestroyOnNook>("NotOnNook");
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("NotOnNook"));
        // Only a lower bound: NookAdjust places the object beyond the 0.4 that the plain 0.1 move
        // from 0.3 gives.
        Assert.True(nook.transform.localPosition.x > 0.4f);
    }

    [Fact]
    public void ButtonPositioningPlacesForMenuWebGameAndHD()
    {
        Play.Title();
        // The parent at x 1 adds one to each local position, giving the world x values checked
        // below. MenuPosition gives 2 and MenuPositionWeb gives 3. GamePositionHD gives 5 while
        // isTablet holds, and GamePosition gives 4 once isTablet is cleared.
        var parent = Scene.Quad("Panel", null, 1, 0, 0);
        var place = On<ButtonPositioning>("Placed");
        place.transform.parent = parent.transform;
        place.MenuPosition = new Vector3(1, 0, 0);
        place.MenuPositionWeb = new Vector3(2, 0, 0);
        place.GamePosition = new Vector3(3, 0, 0);
        place.GamePositionHD = new Vector3(4, 0, 0);
        Host.Step(0.02f);
        Assert.Equal(2f, place.transform.position.x, 3);
        place.pretendWeb = true;
        Host.Step(0.02f);
        Assert.Equal(3f, place.transform.position.x, 3);
        GameBoard.gameStarted = true;
        Host.Step(0.02f);
        Assert.Equal(5f, place.transform.position.x, 3);
        Globals.isTablet = false;
        Host.Step(0.02f);
        Assert.Equal(4f, place.transform.position.x, 3);
    }
}

// Job 18: small animations.
public class AnimationTests
{
    [Fact]
    public void SmallAnimationsMoveOverTime()
    {
        Play.Title();
        var rotate = Host.Add<RotateScript>(Scene.Quad("Rotate"));
        // 90° a second for 0.5 s is about 45°, and 1 unit a second about 0.5 in x, hence the
        // ranges.
        rotate.rotateSpeed = new Vector3(0, 0, 90);
        var move = Host.Add<AnimMove>(Scene.Quad("Move"));
        move.movement = new Vector3(1, 0, 0);
        var bounce = Host.Add<Bounce>(Scene.Quad("Bounce"));
        bounce.BounceY = 1;
        var text = Host.Add<Textgrowfade>(Scene.Quad("Text"));
        var text2 = Host.Add<Textgrowfade>(Scene.Quad("Text2"));
        var frames = Host.Add<animsprite>(Scene.Quad("Frames"));
        frames.animating = true;
        // With 16-pixel frames the sprite is expected to step off spriteID 1, with the mesh uvs
        // matching the uvs it computes.
        frames.spriteWidth = frames.spriteHeight = 16;
        var clock = Host.Add<TimerSprite>(Scene.Quad("Clock"));
        var delayed = Host.Add<DelayThenScaleIn>(Scene.Quad("Delayed"));
        Host.Run(0.5f);
        Assert.InRange(rotate.transform.rotation.eulerAngles.z, 40f, 50f);
        Assert.InRange(move.transform.position.x, 0.45f, 0.55f);
        Assert.True(text.transform.localScale.x > 1);
        Assert.NotEqual(1, frames.spriteID);
        Assert.Equal(frames.uvs, ((MeshFilter)frames.GetComponent(typeof(MeshFilter))).mesh.uv);
        Assert.Equal(1 / 64f, frames.pixelWidth);   // the texture's own size
        Assert.Equal(1 / 64f, clock.pixelWidth);
        // A nonzero game time lets Bounce lift its object above 0 on the next step.
        GameBoard.GameTime = 0.1f;
        Host.Step(0.02f);
        Assert.True(bounce.transform.localPosition.y > 0);
        Host.Run(0.6f);
        Assert.True(text && text2);   // each fades on its own: in 0.67 s, out in 1 s
        // By about 6.1 s in total the first text has faded out and been removed;
        // DelayThenScaleIn's starttransform is its own transform.
        Host.Run(5);
        Assert.False(text);
        Assert.Same(delayed.transform, delayed.starttransform);
        Play.NoErrors();
    }
}

// Job 19: the build settings object.
public class BuildSettingsTests
{
    [Fact]
    public void BuildSettingsNameTheBuildAndPushTheirFlags()
    {
        Play.Title();
        // GetBundleName joins the base with the tablet suffix and then the demo suffix, so base +
        // "hd" + "demo". With BuildIDevice it uses the iOS base and the iOS tablet suffix only.
        var settings = Host.Add<BuildSettingsGO>(Host.Create("BuildSettings"));
        settings.GlobalsObject = GameObject.Find("Globals");
        settings.BaseBundleName = "com.examplegames.springbonus";
        settings.TabletBundleAppend = "hd";
        settings.DemoBundleAppend = "demo";
        settings.ProductName = "Spring Bonus";
        settings.BuildHD = settings.BuildDemo = true;
        Assert.Equal("com.examplegames.springbonushddemo", settings.GetBundleName());
        settings.BuildIDevice = true;
        settings.iOSBaseBundleName = "com.examplegames.ios.springbonus";
        settings.iOSTabletBundleAppend = "hd";
        Assert.Equal("com.examplegames.ios.springbonushd", settings.GetBundleName());
        Assert.Equal("Spring Bonus hd demo", settings.GetProductName());
        // Each GetBuildId call returns one more than the call before.
        Assert.Equal(3003, settings.GetBuildId());
        Assert.Equal(3004, settings.GetBuildId());
        // After one step the settings push DemoBuild and TabletBuild into Globals, and the
        // settings object removes itself.
        Host.Step(0.02f);
        Assert.True(Play.Get<Globals>("Globals").DemoBuild);
        Assert.True(Play.Get<Globals>("Globals").TabletBuild);
        Assert.Null(GameObject.Find("BuildSettings"));
    }
}
