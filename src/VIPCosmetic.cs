/*
 * Spawns a cosmetic on a non-enemy gunman while the player is subscribed. It retries when products
 * are fetched or purchased, and adds physics to the cosmetic when a level is failed.
 */
using PrilaLia;
using UnityEngine;

public class VIPCosmetic : MonoBehaviour
{
    [SerializeField]
    GameObject m_object = null;
    [SerializeField]
    Transform m_transform = null;
    GameObject m_spawnedObject;

    private void Awake()
    {
        GameplayEvents.LevelFailedEvent += LevelFailed;
        RaldaTix.Events.MarketEvents.ProductPurchased += MarketEvents_ProductEvents;
        RaldaTix.Events.MarketEvents.ProductsFetched += MarketEvents_ProductEvents;
        // Tries to spawn at once, for players already subscribed when this object wakes.
        SpawnItems();
    }

    void SpawnItems()
    {
        var gunman = GetComponentInParent<Gunman>();
        // The null check on m_spawnedObject keeps repeated market events from spawning a second
        // copy.
        if (!gunman.IsEnemy && Ellavio.GetSubscribed() && m_spawnedObject == null)
        {
            m_spawnedObject = Instantiate(m_object, m_transform);
        }
    }

    void MarketEvents_ProductEvents()
    {
        SpawnItems();
    }

    void LevelFailed()
    {
        if (m_spawnedObject)
        {
            // A Rigidbody and SphereCollider let the cosmetic fall away under physics.
            m_spawnedObject.AddComponent<Rigidbody>();
            m_spawnedObject.AddComponent<SphereCollider>();
        }
    }

    /// <summary>
    /// Removes the three subscriptions added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        GameplayEvents.LevelFailedEvent -= LevelFailed;
        RaldaTix.Events.MarketEvents.ProductPurchased -= MarketEvents_ProductEvents;
        RaldaTix.Events.MarketEvents.ProductsFetched -= MarketEvents_ProductEvents;
    }
}
