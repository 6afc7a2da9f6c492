/*
 * Keeps the effect assets in the order the game settings give, decides when a finished game earns
 * a new effect, and maps saved client IDs to assets. Awake creates the UnlockManager that holds
 * the owned IDs and the equipped ID. It then reorders m_allCosmetics and seeds the manager with
 * the default ID. The reorder must come before any index lookup, since cycling and index queries
 * read positions in that list. Market purchase and product-fetch events re-check the subscription
 * to add or remove the VIP item. TryGetNextUnlock counts games in saved storage and, when an
 * unlock is earned, spawns a preview scene and the reward popup.
 */
using DradaVia;
using DradaVia.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProjectCosmetics : MonoSingleton<ProjectCosmetics>
{

    [SerializeField]
    private ProjectCosmeticScriptable m_defaultUnlock = null;
    [SerializeField]
    private ProjectCosmeticScriptable m_vipUnlock = null;

    // gets the cosmetic at the index in the list
    //Index should be kept up to date with game settings config
    [SerializeField]private List<ProjectCosmeticScriptable> m_allCosmetics = null;

    /// <summary>
    /// Prefab spawned at NewUnlockScene.SPAWN_POS to preview a newly earned effect; the spawned
    /// object is passed to the popup.
    /// </summary>
    [SerializeField] private NewUnlockScene m_newUnlock = null;

    /// <summary>
    /// Created in Awake, so any public query made before Awake reaches a null manager.
    /// </summary>
    UnlockManager m_cosmeticManager;


    protected override void Init()
    {
    }
    void Awake()
    {
        // Both events go to one handler, so the VIP check runs after a purchase and again once
        // product data arrives.
        RaldaTix.Events.MarketEvents.ProductPurchased += MarketEvents_ProductEvents;
        RaldaTix.Events.MarketEvents.ProductsFetched += MarketEvents_ProductEvents;

        m_cosmeticManager = new UnlockManager();

        // Runs before ConfigureSystem and may already insert the VIP asset at position 1 when the
        // market reports a subscription.
        SortCosmeticListBaseOnGameSettingOrder();

        m_cosmeticManager.ConfigureSystem(GetDefaultCosmetic());
    }
    

    protected override void OnDestroy()
    {
        RaldaTix.Events.MarketEvents.ProductPurchased -= MarketEvents_ProductEvents;
        RaldaTix.Events.MarketEvents.ProductsFetched -= MarketEvents_ProductEvents;
    }

    public void DebugUnlockAllCosmetics()
    {
        foreach(ProjectCosmeticScriptable cosmetic in m_allCosmetics)
        {
            // Each newly owned effect is equipped in turn, so the last one not already owned ends
            // up equipped; owned IDs are skipped by the manager.
            m_cosmeticManager.UnlockItemWithClientID(cosmetic.clientID, true);

        }
    }


    private string GetDefaultCosmetic()
    {
        // Null when no default asset is set, in which case the manager starts with a single null
        // entry as its only unlock.
        return m_defaultUnlock == null ? null : m_defaultUnlock.clientID;
    }

    public int NumberOfUnlockedCosmetics()
    {
        return m_cosmeticManager.NumberOfCosmeticsUnlocked();
    }

    private string GetVIPCosmetic()
    {
        return m_vipUnlock == null ? null : m_vipUnlock.clientID;
    }

    public ProjectCosmeticScriptable GetEquippedCosmetic()
    {
        string currentCosmeticClientID = m_cosmeticManager.GetCurrentCosmetic();
        return GetCosmeticFromClientID(currentCosmeticClientID);
    }

    /// <summary>
    /// Linear search by ID; a null or unknown ID returns the default asset instead of null, which
    /// the VFX and image getters below rely on.
    /// </summary>
    public ProjectCosmeticScriptable GetCosmeticFromClientID(string clientID)
    {
        foreach (ProjectCosmeticScriptable item in m_allCosmetics)
        {
            if (item.clientID == clientID)
            {
                return item;
            }
        }

        return m_defaultUnlock;
    }

    public int NumberOfCosmeticsInProject()
    {
        // Example: 5 assets give 4; 0 or 1 asset gives 1 because of the floor.
        return Mathf.Clamp(m_allCosmetics.Count - 1, 1, int.MaxValue);  // Default is always first cosmetic
    }

    public List<string> GetInGameCosmetics()
    { 
        List<string> unlocks = new List<string>();
        var gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
        foreach(var cosmetic in gameSettings.cosmeticSettings.cosmetics)
        {
            unlocks.Add(cosmetic.clientID);
        }
        return unlocks;
    }

    private void SortCosmeticListBaseOnGameSettingOrder()
    {
        //Build a new cosmetics list in the correct order
        List<ProjectCosmeticScriptable> cosmeticsWithCorrectOrder = new List<ProjectCosmeticScriptable>();

        //Get the clientIDs of all the unlocks that are in game at the moment
        List<string> inGameCosmetics = GetInGameCosmetics();

        // The outer loop follows the settings order, so unmatched settings IDs and assets not
        // named in settings both drop out: settings [a, c] with assets [c, b, a] leaves [a, c].
        foreach (string cosmeticClientID in inGameCosmetics)
        {
            //Find the matching cosmetic scriptable
            foreach (ProjectCosmeticScriptable cosmeticScriptable in m_allCosmetics)
            {
                if (cosmeticScriptable.clientID == cosmeticClientID)
                {
                    //Add the existing scriptable to the new sorted list
                    cosmeticsWithCorrectOrder.Add(cosmeticScriptable);
                    // Stops at the first asset with this ID, so duplicate assets for one ID are
                    // not both kept.
                    break; //go back to the next cosmetic
                }
            }

        }

        //Set the new cosmetic list which is correctly order
        m_allCosmetics = cosmeticsWithCorrectOrder;

        // if we have a sub we need to put the vip cos in position 1
        if (HasSubscription())
        {
            AddVIPToInGameList();
        }
    }

    private void AddVIPToInGameList()
    {
        MelneZo.GameSettings.GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();

        MelneZo.GameSettings.GameSettings.CosmeticSettings cosmeticsSettings = gameSettings.cosmeticSettings;
        // The VIP asset is inserted only when settings name a VIP cosmetic with a non-empty ID and
        // the serialized VIP asset is set.
        if (cosmeticsSettings != null && cosmeticsSettings.vipCosmetic != null
            && !string.IsNullOrEmpty(cosmeticsSettings.vipCosmetic.clientID) && m_vipUnlock != null)
        {
            // List.Insert at 1 needs at least one entry already present, otherwise it throws
            // ArgumentOutOfRangeException.
            m_allCosmetics.Insert(1, m_vipUnlock);
        }
    }


    //this will get the index of the unlocked items list
    public int GetIndexBasedOnCurrentUnlock(bool onlyIncludeUnlocked = false)
    {
        // Uses the same filter as the list it searches; returns -1 when the equipped asset is not
        // in it. Example: owned [default, fire] with fire equipped gives 1.
        List<ProjectCosmeticScriptable> allCosmetics = GetAllCosmeticsInGame(onlyIncludeUnlocked);
        var equippedCosmetic = GetEquippedCosmetic();
        int index = allCosmetics.IndexOf(equippedCosmetic);

        return index;
    }


    private List<ProjectCosmeticScriptable> GetAllCosmeticsInGame(bool onlyIncludeUnlocked = false)
    {
        List<ProjectCosmeticScriptable> cosmetics = new List<ProjectCosmeticScriptable>();
        for(int i = 0; i < m_allCosmetics.Count; i++)
        {
            var cosmetic = m_allCosmetics[i];

            // && binds tighter than ||, so this reads (filtering and owned) or not filtering; with
            // the flag false every asset is kept.
            if(onlyIncludeUnlocked && m_cosmeticManager.HasUnlockedItem(cosmetic.clientID) ||
               onlyIncludeUnlocked == false)
            {
                cosmetics.Add(cosmetic);
            }
        }

        //Check subscription is active - add VIP cosmetic to the end of the list
        if(HasSubscription() && m_vipUnlock != null && !cosmetics.Contains(m_vipUnlock))
        {
            // Appended after the filtered entries when the market reports a subscription and the
            // VIP asset is not already in the list (the sort or the unlock inserts it at 1).
            cosmetics.Add(m_vipUnlock);
        }

        return cosmetics;
    }


    public void CycleBackwardThroughCosmetics()
    {
        int index = GetIndexBasedOnCurrentUnlock(true);

        //Decrease
        index--;

        // Wraps to the end: with 3 owned and index 0 equipped, -1 becomes 2. An index of -1 from
        // IndexOf becomes -2 and wraps the same way. The wrap target is the filtered list's last
        // entry, as saved IDs that the settings no longer name are not in that list.
        if (index < 0)
        {
            index = GetAllCosmeticsInGame(true).Count - 1;
        }

        string nextClientID = ClientIDFromUnlockedIndex(index, true);

        m_cosmeticManager.Equip(nextClientID);
    }

    public string ClientIDFromUnlockedIndex(int index, bool onlyIncludeUnlocked = false)
    {
        var allCosmetics = GetAllCosmeticsInGame(onlyIncludeUnlocked);
        // No range check: the index must lie within the list built with the same filter, or the
        // indexer throws.
        return allCosmetics[index].clientID;
    }

    public GameObject GetVFXForCurrentCosmetic()
    {
        var cosmeticScriptable = GetEquippedCosmetic();
        return cosmeticScriptable.vfx;
    }

    public Sprite GetDisplayImageForCurrentCosmetic()
    {
        var cosmeticScriptable = GetEquippedCosmetic();
        return cosmeticScriptable.displayImage;
    }

    public ProjectCosmeticScriptable TryGetNextUnlock(int gems, Action closedCallBack)
    {
        ProjectCosmeticScriptable cosmeticScriptable = null;

        if (AreCosmeticsEnabled())
        {
            MelneZo.GameSettings.GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();

            // The saved counter rises on every call while cosmetics are enabled. Example:
            // gamesBetweenUnlocks 3 and a saved 2 gives 3, so settings entries are scanned in
            // order for the first unowned one with cost at most gems.
            int gamesSinceUnlockTried = Umbrella.Instance.Core.GetInt("GAMES_BETWEEN_UNLOCKS");
            gamesSinceUnlockTried++;

            if (gamesSinceUnlockTried >= gameSettings.cosmeticSettings.gamesBetweenUnlocks)
            {

                foreach (var unlock in gameSettings.cosmeticSettings.cosmetics)
                {
                    if (!m_cosmeticManager.HasUnlockedItem(unlock.clientID) && gems >= unlock.cost)
                    {
                        // Reset only on an unlock; when nothing is affordable the raised count is
                        // saved, so the next call checks again.
                        gamesSinceUnlockTried = 0;

                        // Equips the new effect through the default argument and fires
                        // CosmeticUnlocked, which refreshes SwapCosmeticsButton. No gems are
                        // deducted here.
                        m_cosmeticManager.UnlockItemWithClientID(unlock.clientID);
                        SendEvent(unlock.clientID, unlock.cost);

                        cosmeticScriptable = GetCosmeticFromClientID(unlock.clientID);

                        // DO POP UP
                        NewUnlockScene newUnlockScene = Instantiate(m_newUnlock, NewUnlockScene.SPAWN_POS, Quaternion.identity);
                        newUnlockScene.Config(cosmeticScriptable);

                        // On this path closedCallBack is handed to the popup instead of being
                        // called here.
                        PopUpEffectUnlock unlockPopUp = DradaVia.UI.PopUpBase.ShowPopup<PopUpEffectUnlock>
                            ("Prefabs/Popups/PopUpEffectUnlock", null);
                        unlockPopUp.Config(newUnlockScene.gameObject,
                            unlock.cost, cosmeticScriptable.localisationName, closedCallBack, cosmeticScriptable.displayImage);
                        break;
                    }
                }
            }

            Umbrella.Instance.Core.SetInt("GAMES_BETWEEN_UNLOCKS", gamesSinceUnlockTried);
        }

        // Covers no affordable unlock, too few games, and cosmetics disabled, so the caller's flow
        // continues at once when no popup was shown.
        if (cosmeticScriptable == null)
        {
            closedCallBack();
        }

        return cosmeticScriptable;
    }

    private void SendEvent(string clientID, int cost)
    {
        List<ObdaTix.Analytics.AnalyticsHandler.Param> parameters = new List<ObdaTix.Analytics.AnalyticsHandler.Param>();
        parameters.Add(new ObdaTix.Analytics.AnalyticsHandler.Param("cosmetic_id", clientID));
        parameters.Add(new ObdaTix.Analytics.AnalyticsHandler.Param("cost", cost));
        Umbrella.Instance.Analytics.SendEvent(GunPuzzleAnalyticEvents.COSMETIC_UNLOCKED, parameters.ToArray());
    }

    private void CheckSubscription()
    {
        // Does nothing when no VIP asset is set. Losing the subscription removes only the owned
        // entry; the equipped ID is not changed here.
        string vipClientID = GetVIPCosmetic();

        if (string.IsNullOrEmpty(vipClientID) == false)
        {
            if (HasSubscription())
            {
                UnlockVIPItem();
            }
            else
            {
                //remove cosmetic
                if (m_cosmeticManager.HasUnlockedItem(vipClientID))
                {
                    m_cosmeticManager.RemoveUnlock(vipClientID);
                }
            }
        }
    }

    private void UnlockVIPItem()
    {
        // The ownership guard stops repeated market events from re-unlocking the VIP asset, and the
        // Contains guard from inserting it twice, since the Awake sort may have inserted it already;
        // the unlock also equips it.
        if (m_cosmeticManager.HasUnlockedItem(GetVIPCosmetic()) == false)
        {
            string vipClientID = GetVIPCosmetic();

            m_cosmeticManager.UnlockItemWithClientID(vipClientID);
            if (m_allCosmetics.Contains(m_vipUnlock) == false)
            {
                AddVIPToInGameList();
            }
            GameplayEvents.SendVIPItemEquipped();
        }
        
    }

    private void MarketEvents_ProductEvents()
    {
        CheckSubscription();
    }

    public bool HasSubscription()
    {
        DradaVia.Umbrella.MarketAccess market = DradaVia.Umbrella.Instance.Market;
        bool subscribed = market.GetSubscribed();

        if (subscribed)
        {
            return true;
        }

        return false;
    }

    public bool AreCosmeticsEnabled()
    {
        // Cosmetics follow the gem feature flag, read through Ellavio rather than Umbrella.
        MelneZo.GameSettings.GameSettings gameSettings = Ellavio.GetGameSettings();
        return gameSettings.gemSettings.gemsEnabled;
    }



}
