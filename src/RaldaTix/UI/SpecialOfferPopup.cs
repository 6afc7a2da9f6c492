/*
 * Records each showing of a limited-time offer in the core key-value store, fills the popup's
 * texts, prices and image, and buys the offer's product when the call-to-action button is pressed.
 * Initialise must run before OnCTAPressed, because it stores the offer that the purchase later
 * reads. The showing count, time, boot count and session count are written under the offer's
 * objectID, so each offer keeps its own counters. The purchase result arrives through the
 * ProductPurchased callback, which closes the popup only when the purchase succeeds.
 */
namespace RaldaTix.UI
{
    using DradaVia.UI;
    using KWServer.Requests;
    using UnityEngine;
    using UnityEngine.UI;


    public class SpecialOfferPopup : PopUpBase
    {
        public const string PREFAB_NAME = "Prefabs/Popups/SpecialOfferPopup";

        [SerializeField] private Text m_titleText;
        [SerializeField] private Text m_subtitleText;
        [SerializeField] private Text m_bodyText;
        [SerializeField] private Text m_offerText;
        [SerializeField] private Text m_offerDescriptorText;
        [SerializeField] private Text m_cbaButtonText;
        [SerializeField] private RawImage m_mainImage;


        /// <summary>
        /// Set in Initialise and read by OnCTAPressed to find the product code to buy; it stays
        /// null until Initialise has run.
        /// </summary>
        private ProductSpecialOffer m_specialOffer;


        //===============================================================================//
        //  Popup Management
        //===============================================================================//

        public void Initialise(ProductSpecialOffer specialOffer, Texture2D texture)
        {
            // Increment last Offer Time and this offers Repeat count
            DradaVia.Stats.UseStatsManager useStats = DradaVia.Umbrella.Instance.Core.GetUseStats();

            // Written without an objectID, so this is one shared time in epoch milliseconds for
            // all offers, not a per-offer value.
            DradaVia.Umbrella.Instance.Core.SetLong("last_offer_time", DradaVia.Utils.TimeUtils.GetEpochTimeMills());

            // Read, increment, write: the first showing reads the default 0 and stores 1.
            int count = DradaVia.Umbrella.Instance.Core.GetInt("repeat_shown_count", 0, specialOffer.objectID);
            DradaVia.Umbrella.Instance.Core.SetInt("repeat_shown_count", count + 1, specialOffer.objectID);

            // Takes a snapshot of the time, boot count and session count at this showing, each
            // keyed by the offer's objectID.
            DradaVia.Umbrella.Instance.Core.SetLong("repeat_cooldown_last_shown_time", DradaVia.Utils.TimeUtils.GetEpochTimeMills(), specialOffer.objectID);
            DradaVia.Umbrella.Instance.Core.SetInt("repeat_cooldown_boots_at_last_shown", useStats.GetNumberOfBoots(), specialOffer.objectID);
            DradaVia.Umbrella.Instance.Core.SetInt("repeat_cooldown_sessions_at_last_shown", useStats.GetNumberOfSessions(), specialOffer.objectID);

            //analytics
            DradaVia.Umbrella.Instance.Analytics.SendEvent("special_offer_popup", "product_id", specialOffer.productCode);

            // Store the offer for later
            m_specialOffer = specialOffer;
            m_titleText.text = specialOffer.title;
            m_subtitleText.text = specialOffer.subtitle;
            m_bodyText.text = specialOffer.body;

            // If there's no old product code, we hide the oldPriceText
            if (string.IsNullOrEmpty(specialOffer.oldProductCode))
            {
                // With no old product code, both the old price and its descriptor are hidden.
                m_offerText.gameObject.SetActive(false);
                m_offerDescriptorText.gameObject.SetActive(false);
            }
            else
            {
                // Set Price on specialOffer.offerText based on the product code - found in KWServer.Requests.Product
                KWServer.Requests.Product oldProduct = DradaVia.Umbrella.Instance.Market.GetProductWithCode(specialOffer.oldProductCode);

                // If no product matches the old code, both texts keep whatever they held before.
                if (oldProduct != null)
                {
                    m_offerText.text = oldProduct.localizedPrice;
                    m_offerDescriptorText.text = specialOffer.previousPricingDescriptor;
                }
            }


            // Set the button Text ("Offer name" - "Price")
            KWServer.Requests.Product product = DradaVia.Umbrella.Instance.Market.GetProductWithCode(specialOffer.productCode);

            if (product != null)
            {
                // For example, descriptor "Now" and price "$1.99" give the button text "Now
                // $1.99"; if the product is not found, the button text is left unchanged.
                m_cbaButtonText.text = specialOffer.currentPricingDescriptor + " " + product.localizedPrice;
            }

            //Set the image based on the download of the asset bundle
            if (texture != null)
                m_mainImage.texture = texture;
        }


        //===============================================================================//
        //  Event Responses
        //===============================================================================//

        public void OnCTAPressed()
        {
            DradaVia.Umbrella.Instance.Audio.PlaySFX(DradaVia.Umbrella.Instance.Audio.AudioSoundList.ButtonNegative);

            // The connection is checked before any purchase attempt; when offline, only the info
            // popup is shown.
            bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
            if (!reachable)
            {
                DradaVia.Umbrella.Instance.Core.ShowPopUpInfo();
                return;
            }


            // Get the product code from the offer stored and purchase the product
            Product product = DradaVia.Umbrella.Instance.Market.GetProductWithCode(m_specialOffer.productCode);

            // ProductPurchased receives the product and the result once the market finishes the
            // purchase.
            DradaVia.Umbrella.Instance.Market.BuyProduct(product, ProductPurchased);
        }

        private void ProductPurchased(Product product, RaldaTix.Market.ProductManager.PurchaseResult result)
        {
            // Any result other than SUCCESS leaves the popup open, so the player can press the
            // button again.
            if (result != RaldaTix.Market.ProductManager.PurchaseResult.SUCCESS)
            {
                return;
            }

            //purchase was succesful.
            Close();
        }

    }
}
