/*
 * Checks how startup sets the Globals statics and the main camera from the screen size. One test
 * goes through Play.Title with a callback that turns on UseResourceFileConfig; the other builds
 * the scene by hand with Host.Reset, Host.SetScreen and Scene.Build, then sets a store flag before
 * running the first second.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void LandscapeTabletScreen()
    {
        Play.Title(1024, 768, before: () => Play.Get<Globals>("Globals").UseResourceFileConfig = true);
        Assert.True(Play.Logged("HD BUILD!!!!"));
        Assert.True(Globals.isTablet);
        Assert.Equal(1.3333f, Globals.aspect, 3);
        Assert.False(Globals.rotateCamera);
        Assert.Equal(0f, Camera.main.transform.rotation.eulerAngles.z, 3);
        Assert.Equal("market://search?q=pname:com.examplegames.springbonus", Globals.ShopURL);
        Play.NoErrors();

        Play.Title(720, 540, before: () => Play.Get<Globals>("Globals").UseResourceFileConfig = true);   // a phone's size: HD decides
        Assert.True(Globals.isTablet);
    }

    [Fact]
    public void PortraitPhoneScreenTurnsTheCamera()
    {
        Host.Reset();
        Host.SetScreen(480, 800);
        Scene.Build(Play.NoServer);
        var globals = (Globals)GameObject.Find("Globals").GetComponent(typeof(Globals));
        // Set after Scene.Build and before Host.Run; the last assertion expects ShopURL to equal
        // this component's AmazonStoreURL.
        globals._AmazonStore = true;
        Host.Run(1);
        Assert.False(Globals.isTablet);
        Assert.True(Globals.rotateCamera);
        Assert.Equal(90f, Camera.main.transform.rotation.eulerAngles.z, 3);
        Assert.Equal(800, Globals.ScreenWidth);
        Assert.Equal(480, Globals.ScreenHeight);
        Assert.Equal(0.625f, Globals.VirtualResolutionChange, 3);
        Assert.Equal(globals.AmazonStoreURL, Globals.ShopURL);
    }
}
