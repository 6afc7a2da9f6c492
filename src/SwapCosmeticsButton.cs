/*
 * Runs the button that shows the equipped effect and an owned/total count, and steps to the
 * previous owned effect on press. It refreshes on Start, on any unlock, when the VIP item is
 * equipped, and after each press, reading everything from the ProjectCosmetics singleton.
 */
using DradaVia;
using DradaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SwapCosmeticsButton : MonoBehaviour
{
    [SerializeField] private GameObject m_button = null;
    [SerializeField] private Text m_unlockNumber = null;
    [SerializeField] private Image m_displayImage = null;
    // Start is called before the first frame update

    private void Start()
    {
        // Static events keep a reference to this button until OnDestroy removes both handlers.
        UnlockManager.CosmeticUnlocked += CosmeticUnlocked;
        GameplayEvents.VIPItemEquipped += GameplayEvents_VIPItemEquipped;
        Config();
    }

    private void GameplayEvents_VIPItemEquipped()
    {
        Config();
    }

    private void OnDestroy()
    {
        UnlockManager.CosmeticUnlocked -= CosmeticUnlocked;
        GameplayEvents.VIPItemEquipped -= GameplayEvents_VIPItemEquipped;
    }

    private void CosmeticUnlocked(string clientID)
    {
        Config();
    }

    private void Config()
    {
        if (ProjectCosmetics.Instance.AreCosmeticsEnabled())
        {
            int unlocks = ProjectCosmetics.Instance.NumberOfUnlockedCosmetics();
            // Example: 5 assets give 4 from NumberOfCosmeticsInProject, so the total shown is 5;
            // the button appears only when more than one effect is owned.
            int totalUnlocks = ProjectCosmetics.Instance.NumberOfCosmeticsInProject() + 1; //Plus one as default is always first item

            m_button.SetActive(unlocks > 1);
            // The localised string receives the owned count and the total as its two format
            // arguments.
            m_unlockNumber.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("SwapCosmetic.UnlockNumber"), unlocks, totalUnlocks);

            ConfigVisualDisplay();
        }
        else if(ProjectCosmetics.Instance.HasSubscription())
        {
            //Manual config for VIP Cosmetic
            int unlocks = 2; //default (1) & VIP cosmetic (1)
            int totalUnlocks = 2; //Default + VIP = 2;

            // With gems off, a subscriber still owns two items to swap between, so the button is
            // always shown here.
            m_button.SetActive(true);
            m_unlockNumber.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("SwapCosmetic.UnlockNumber"), unlocks, totalUnlocks);

            ConfigVisualDisplay();
        }
        else
        {
            m_button.SetActive(false);
        }
    }

    private void ConfigVisualDisplay()
    {
        var currentCosmetic = ProjectCosmetics.Instance.GetEquippedCosmetic();
        var sprite = currentCosmetic.displayImage;
        // Without an image the previous sprite and colour stay on the button.
        if (sprite != null)
        {
            m_displayImage.sprite = sprite;
            m_displayImage.color = currentCosmetic.buttonColour;
        }
    }

    public void OnPress()
    {
        // The explicit refresh is what updates the display, since this class does not listen to
        // CosmeticEquipped.
        ProjectCosmetics.Instance.CycleBackwardThroughCosmetics();

        Config();
    }
}
