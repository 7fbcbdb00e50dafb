/*
 * Tests purchases, the upsell screen, ad hooks and the demo's level count from the game's server.
 * The IAP component's SimPass, SimFail and SimRestoreFail flags end a purchase or restore, and the
 * test then checks the dialogs and saved flags. A GameServer records every request it receives,
 * and Play.Title points the game at its Url. Tests that pass no server keep Play.NoServer, so
 * server calls fail.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 12, 13 and 14: purchases and the upsell, the game's server, ads.
public class StoreTests
{
    static IAP Iap => Play.Get<IAP>("IAP");

    [Fact]
    public void APurchaseIsShownRegisteredAndClearsItsFlag()
    {
        // The server is disposed at the end of the test through using.
        using var server = new GameServer(5, 11);
        Play.Title(serverUrl: server.Url);
        IAP.PurchaseProduct(IAP.IPAD_UNLOCK_ALL);
        Assert.True(GameObject.Find("Wait"));
        // LastPurchased is set before the pass, so the request sent to the server carries pack3 as
        // its ID, with ReachedLevel 1 on a fresh save.
        PlayerPrefs.SetString("LastPurchased", "pack3");
        Iap.SimPass = true;
        Host.Run(0.5f);
        var dialog = GameObject.Find("PaySuccess(Clone)");
        Assert.True(dialog);
        // The success dialog sits 30 units past the camera in z.
        Assert.Equal(Camera.main.transform.position.z + 30, dialog.transform.position.z, 3);
        Assert.Null(GameObject.Find("Wait"));
        // After the dialog shows, PurchaseComplete is back at 0.
        Assert.Equal(0, PlayerPrefs.GetInt("PurchaseComplete"));
        Play.Until(() => server.Requests.Any(r => r.StartsWith("Type=IAP_Purchase&ID=pack3&ReachedLevel=1")), 10);
        Play.NoErrors();
    }

    [Fact]
    public void AFailedPurchaseShowsTheFailure()
    {
        Play.Title();
        Iap.SimFail = true;
        Host.Run(0.5f);
        Assert.True(GameObject.Find("PayFail(Clone)"));
        Assert.Null(GameObject.Find("PaySuccess(Clone)"));
        Assert.Equal(0, PlayerPrefs.GetInt("PurchaseError"));
    }

    [Fact]
    public void AFailedRestoreShowsTheFailure()
    {
        Play.Title();
        Iap.RestorePurchases();
        // Restoring is set as soon as a restore starts and cleared once it fails.
        Assert.True(IAP.Restoring);
        Iap.SimRestoreFail = true;
        Host.Run(0.5f);
        Assert.True(GameObject.Find("RestoreFail(Clone)"));
        Assert.False(IAP.Restoring);
        Assert.Null(GameObject.Find("Wait"));
    }

    [Fact]
    public void APurchaseOnTheUpsellGoesBackToTheTitleAfterItsDialog()
    {
        Play.Title();
        Play.Main.ShowUpsell();
        // Waits for the upsell background and its BKG object, then a further second before the
        // purchase passes.
        Play.Until(() => MainGame.BackgroundID == 25 && GameObject.Find("BKG"));
        Host.Run(1);
        Iap.SimPass = true;
        Host.Run(0.5f);
        Play.Ok("PaySuccess(Clone)");
        Host.Run(1);
        Assert.Null(GameObject.Find("PaySuccess(Clone)"));
        // Ten seconds after OK the game is back at background 20, the value the intro test reaches
        // at the title, with no dialog open.
        Host.Run(10);
        Assert.Equal(20, MainGame.BackgroundID);
        Assert.False(MainGame.isInDialog());
        Play.NoErrors();
    }

    [Fact]
    public void TheUpsellShowsMoreGamesAndClosesToTheLevelSelect()
    {
        // With the lite flag set before the title, the completed level goes on to the upsell.
        Play.CompleteLevel(() => Play.Get<Globals>("Globals")._LiteVersion = true);
        Play.Until(() => MainGame.BackgroundID == 25 && GameObject.Find("BKG"));
        Host.Run(1);
        Host.Tap(GameObject.Find("MoreGames"));
        Host.Run(1);
        Assert.True(Play.Logged("ChartBoost more apps shown"));
        // The OK tapped here is a direct child of BKG, found by name.
        Host.Tap(GameObject.Find("BKG").transform.Cast<Transform>().First(t => t.gameObject.name == "OK").gameObject);
        Host.Run(10);
        Assert.Equal(19, MainGame.BackgroundID);
        Assert.True(GameObject.Find("LevelSelect(Clone)"));
        Play.NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WhatIsOwnedFollowsTheVersion(bool lite)
    {
        Play.Title(before: () => Play.Get<Globals>("Globals")._LiteVersion = lite);
        // The full version owns every product and reports purchases made; the lite version owns
        // none.
        Assert.Equal(!lite, IAP.productOwned.All(owned => owned));
        Assert.Equal(lite, !IAP.productOwned.Any(owned => owned));
        Assert.Equal(!lite, IAP.PurchasesHaveBeenMade());
        Play.Main.ShowUpsell();
        Play.Until(() => GameObject.Find("LiteTag"));
        Host.Run(1);
        Assert.Equal(!lite, GameObject.Find("LiteTag").transform.position.y == -1000);
        Assert.Equal(lite, (bool)GameObject.Find("MoreGames"));
        // The DemoOK button's x is -0.1 for lite and -0.2 for full.
        Assert.Equal(lite ? -0.1f : -0.2f, GameObject.Find("DemoOK").transform.localPosition.x, 3);
    }

    [Fact]
    public void TheShopOpensAtTheStoresAddress()
    {
        Play.Title();
        MainGame.OpenMarket();
        // A plain open goes to ShopURL; with NookMarket set, the URL list stays at one entry and
        // the intent call is logged instead.
        Assert.Equal(new[] { Globals.ShopURL }, Host.OpenedURLs);
        Globals.NookMarket = true;
        MainGame.OpenMarket();
        Assert.Single(Host.OpenedURLs);
        Assert.True(Play.Logged("AndroidJavaClass co.uk.quavevia.UnityIntents.SBIntentPluginActivity.startIntentActivity()"));
    }

    [Fact]
    public void ADemoAsksTheServerForItsLevelCount()
    {
        using var server = new GameServer(5, 9);
        Play.Title(serverUrl: server.Url, before: () => Play.Get<Globals>("Globals").DemoBuild = true);
        // A demo asks for Type=Min and then Type=Max, and the saved DemoLevels lands between 5 and
        // 8 and equals the unlocked count.
        Assert.Equal(new[] { "Type=Min", "Type=Max" }, server.Requests);
        Assert.InRange(PlayerPrefs.GetInt("DemoLevels"), 5, 8);
        Assert.Equal(PlayerPrefs.GetInt("DemoLevels"), MainGame.UnlockedLevels);
    }

    [Fact]
    public void ADemoWithItsServerDownGetsSevenLevels()
    {
        Play.Title(before: () => Play.Get<Globals>("Globals").DemoBuild = true);
        // With no server, the WWW error is logged and the count falls back to 7.
        Assert.Equal(7, PlayerPrefs.GetInt("DemoLevels"));
        Assert.Contains(Host.Log, l => l.StartsWith("WWW Error: "));
    }

    [Fact]
    public void AnInterstitialShowsBeforeALevelOnceCached()
    {
        Play.Level(201);
        // Starting a level shows the cached interstitial and clears the cached flag.
        Assert.True(Play.Logged("ChartBoost interstitial shown at default"));
        Assert.False(ChartBoostAndroidEventListener.interstitialCached);
    }

    [Fact]
    public void MoreGamesShowsOnlyWhenCached()
    {
        Host.Reset();
        Scene.Build(Play.NoServer);
        // After a single step more games is not yet cached, so the first call logs nothing; after
        // three more seconds a second call shows it.
        Host.Step(1 / 30f);
        Play.Main.ViewMoreGames();
        Assert.False(Play.Logged("ChartBoost more apps shown"));
        Host.Run(3);
        Play.Main.ViewMoreGames();
        Assert.True(Play.Logged("ChartBoost more apps shown"));
    }
}
