/*
 * The server layer through the Umbrella's boot and the server stand-in: the levels as worlds, the
 * disk cache on a second start without the server, the consent record that comes back with the
 * player, the server's settings over the offline ones, an error's status code, and the cross
 * promotion settings' kinds.
 */
using System;
using System.Collections;
using DradaVia;
using GameServer;
using KWCrossPromotion.CrossPromotion;
using KWGDPR.GDPR;
using KWGDPR.Interface;
using KWServer.Requests;
using KWServer.Server;
using MelneZo.GameSettings;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the server layer with a minimal boot. Boot builds an Umbrella with the save, server,
/// settings and GDPR components, then pumps the host until settings exist and no server request is
/// pending. Tests that restart call Host.Quit and Boot again on the same m_save folder, so whatever
/// the first start cached on disk is there for the second. Answers records what the purchase and
/// cross promotion delegates receive when those servers are called directly.
/// </summary>
public class ServerTests : TestGame
{
    // A boot scene with the Umbrella, the server's delegates and the GDPR data only; runs until the
    // server part of the boot has its answers.
    private Umbrella Boot(string url)
    {
        NewProcess();
        Host.Reset(m_save);
        Umbrella umbrella = null;
        Host.Build(() =>
        {
            GameObject go = new GameObject("Umbrella");
            go.AddComponent<GameSaveDataInterface>();
            go.AddComponent<GameServerInterface>().ServerURL = url;
            go.AddComponent<GameSettingsInterface>();
            // GDPR hears the settings arrive and syncs the player's consent record: as in the game, it has its data.
            GDPRData gdpr = ScriptableObject.CreateInstance<GDPRData>();
            gdpr.version = "1";
            // The GDPR data is assigned to the private m_gdprData field by name, because the
            // interface exposes no setter for it in this code.
            Example.GameScene.Set(go.AddComponent<GDPRInterface>(), "m_gdprData", gdpr);
            umbrella = go.AddComponent<Umbrella>();
        });
        // Settings alone are not enough, because requests such as the consent sync may still be in
        // flight; the cap is 30 seconds.
        Assert.True(Host.RunUntil(() => umbrella.GameSettings != null && !umbrella.Server.HasPendingRequests(), 30f));
        return umbrella;
    }

    private class Answers : PurchaseServer.IDelegate, CrossPromotionServer.IDelegate
    {
        /// <summary>
        /// Each success callback overwrites response; the cache and failure callbacks do nothing,
        /// so only a fresh success fills it.
        /// </summary>
        public Hashtable error;
        public ResponseObjectHandler response;

        public void PurchaseSuccess(ResponseObjectHandler objHandler) { response = objHandler; }
        public void PurchaseFail(Hashtable errorTable) { error = errorTable; }
        public void GetCrossPromotionSuccess(ResponseObjectHandler objHandler) { response = objHandler; }
        public void GetCrossPromotionCache(ResponseObjectHandler objHandler) { }
        public void GetCrossPromotionFailed() { }
    }

    [Fact]
    public void TheLevelsAreWorldsInTheServersOrderSplitAtBossLevels()
    {
        Boot(m_url);

        WorldsData worlds = new WorldsData();

        Assert.Equal(new[] { "Level_1_1", "Level_1_2", "Level_1_Boss" }, worlds.GetWorld(0).Scenes);
        Assert.Equal(new[] { "Level_2_1", "Level_2_2", "Level_2_Boss" }, worlds.GetWorld(1).Scenes);
        // The object IDs are not consecutive, which shows that the server's list decides them
        // rather than the scene names.
        Assert.Equal(new[] { "lvl_0003", "lvl_0004", "lvl_0006" }, worlds.GetWorld(1).ObjectIDs);
    }

    [Fact]
    public void ASecondStartWithoutTheServerAnswersFromTheDiskCache()
    {
        string player = Boot(m_url).Server.GetPlayerID();
        // Quitting the game and stopping the server means the second Boot can only answer from the
        // disk cache.
        Host.Quit();
        GameServerHost.Stop();

        Umbrella umbrella = Boot(m_url);

        Assert.Equal(player, umbrella.Server.GetPlayerID());
        // The offline settings use the group "offline", so getting "A" proves the server's cached
        // settings were loaded.
        Assert.Equal("A", umbrella.GameSettings.GetGameSettings().abGroup);
        Assert.Equal(new[] { "Level_2_1", "Level_2_2", "Level_2_Boss" }, new WorldsData().GetWorld(1).Scenes);
    }

    [Fact]
    public void APostedConsentComesBackWithThePlayerOnTheNextStart()
    {
        Umbrella umbrella = Boot(m_url);
        // The wait for no pending requests makes sure the consent post reached the server before
        // the game quits.
        new GDPRServer().UpdateGDPRAgreed("terms", true, 1234L);
        Assert.True(Host.RunUntil(() => !umbrella.Server.HasPendingRequests(), 10f));
        Host.Quit();

        GDPRConsentRecord record = Boot(m_url).Server.GetGDPRConsentRecord();

        GDPRConsentRecord.Consent consent = Array.Find(record.consents, c => c.consentID == "terms");
        Assert.Equal("consented", consent.status);
        Assert.Equal(1234L, consent.deviceTime);
    }

    [Fact]
    public void TheServersSettingsReplaceTheOfflineOnesAndAreAnnounced()
    {
        int updates = 0;
        // The event is static, so the counter is removed in finally even when an assertion throws.
        GameSettingsEvents.BasicEvent counter = () => updates++;
        GameSettingsEvents.GameSettingsUpdated += counter;
        try
        {
            Umbrella umbrella = Boot(m_url);

            // The interface still holds the offline settings, while Umbrella.GameSettings holds
            // the server's replacement.
            Assert.Equal("offline", umbrella.GetComponent<GameSettingsInterface>().GetGameSettings().abGroup);
            Assert.Equal("A", umbrella.GameSettings.GetGameSettings().abGroup);
            Assert.True(updates > 0);
        }
        finally
        {
            GameSettingsEvents.GameSettingsUpdated -= counter;
        }
    }

    [Fact]
    public void ARefusedPurchaseReachesTheErrorCallbackWithItsStatusCode()
    {
        Boot(m_url);
        Answers answers = new Answers();

        // The server refuses this product with status 403, so the error table receives the code
        // and response stays null.
        new PurchaseServer(answers).PurchaseAppStoreProduct("gunpuzzle_noads", null, false, "2.99", "USD");

        Assert.True(Host.RunUntil(() => answers.error != null, 10f));
        Assert.Equal(403, answers.error["code"]);
        Assert.Null(answers.response);
    }

    [Fact]
    public void CrossPromotionCustomSettingsKeepTheirKindsForGetParam()
    {
        Boot(m_url);
        Answers answers = new Answers();

        new CrossPromotionServer(answers).GetCrossPromotion();

        Assert.True(Host.RunUntil(() => answers.response != null, 10f));
        CrossPromotionLocationInfo interstitial = answers.response.GetHelperObjects<CrossPromotionLocationInfo>()
            .Find(location => location.objectID == "Interstitial");
        // GetParam returns the default when a key is missing, so 60000 and true show that each
        // setting kept its kind: an int for the cooldown and a bool for the loop list.
        Assert.Equal(60000, interstitial.GetParam<int>(CrossPromotionLocation.EXTRAPARAM_COOLDOWN, 0));
        Assert.True(interstitial.GetParam<bool>(CrossPromotionLocation.EXTRAPARAM_LOOPLIST, false));
    }
}
