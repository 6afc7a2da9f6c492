/*
 * Holds the saved unlock state, the owned client IDs and the equipped ID, persisted through
 * Umbrella.Instance.Core under UNLOCKED_ITEMS and CURRENT_COSMETIC_ITEM. ConfigureSystem must run
 * first because it loads the list. Every change is saved at once and announced through static
 * events, so listeners need no reference to an instance.
 */
using DradaVia;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnlockManager
{
    // SAVED
    private string m_defaultCosmetic;
    /// <summary>
    /// GetUnlockedItems returns this same list object, so changes made through it are written on
    /// the next Save.
    /// </summary>
    private List<string> m_unlockedItems;
    private string m_currentCosmeticItem;
    //////////


    public delegate void StringDelegate(string clientID);

    //cosmetics
    public static event  StringDelegate CosmeticEquipped;
    public static event StringDelegate CosmeticUnlocked;

    //cosmetics
    private static void SendCosmeticEquipped(string clientID)
    {
        // Invoking a static event with no subscribers would throw, hence the null check.
        if (CosmeticEquipped != null)
        {
            CosmeticEquipped(clientID);
        };
    }

    //cosmetics
    private static void SendCosmeticUnlocked(string clientID)
    {
        if (CosmeticUnlocked != null)
        {
            CosmeticUnlocked(clientID);
        };
    }


    //Initialise
    public void ConfigureSystem(string defaultCosmetic)
    {
        m_defaultCosmetic = defaultCosmetic;
        m_unlockedItems = Umbrella.Instance.Core.GetList<string>("UNLOCKED_ITEMS");

        // An empty saved list counts as a first run: the default is owned, equipped and saved at
        // once. Otherwise the saved equipped ID is read, falling back to the default.
        if (m_unlockedItems.Count == 0)
        {
            //No items unlocked, should unlock the default
            m_unlockedItems = new List<string>() { m_defaultCosmetic };
            m_currentCosmeticItem = m_defaultCosmetic;
            Save();
        }
        else
        {
            m_currentCosmeticItem = Umbrella.Instance.Core.GetString("CURRENT_COSMETIC_ITEM", m_defaultCosmetic);
        }
    }

    private void Save()
    {
        Umbrella.Instance.Core.SetList<string>("UNLOCKED_ITEMS", m_unlockedItems);
        Umbrella.Instance.Core.SetString("CURRENT_COSMETIC_ITEM", m_currentCosmeticItem);
    }

    public void UnlockItemWithClientID(string clientID, bool equip = true)
    {
        // Null, empty and already-owned IDs are ignored, with no event and no save.
        if(!string.IsNullOrEmpty(clientID) && !m_unlockedItems.Contains(clientID))
        {
            m_unlockedItems.Add(clientID);

            if (equip)
            {
                // Equip fires CosmeticEquipped and saves before CosmeticUnlocked fires, and Save
                // then runs a second time.
                Equip(clientID);
            }

            SendCosmeticUnlocked(clientID);
            Save();
        }
    }

    public void Equip(string clientID)
    {
        // Does not check ownership, so any ID can become the equipped one.
        m_currentCosmeticItem = clientID;
        SendCosmeticEquipped(clientID);
        Save();
    }

    public void RemoveUnlock(string clientID)
    {
        // Only the owned list changes; an equipped ID stays equipped after removal.
        if(m_unlockedItems.Contains(clientID))
        {
            m_unlockedItems.Remove(clientID);
            Save();
        }
    }

    public int NumberOfCosmeticsUnlocked()
    {
        return m_unlockedItems.Count;
    }

    public string GetCurrentCosmetic()
    {
        return m_currentCosmeticItem;
    }

    public List<string> GetUnlockedItems()
    {
        return m_unlockedItems; 
    }

    public bool HasUnlockedItem(string clientID)
    {
        return !string.IsNullOrEmpty(clientID) && m_unlockedItems.Contains(clientID);
    }
}
