/*
 * Fills a boss portrait card for a zero-based world index: the photo arrives through a callback,
 * while the name and level label are set at once.
 */
using DradaVia;
using PrilaLia.Customization;
using UnityEngine;
using UnityEngine.UI;

public class MugShot : MonoBehaviour
{
    [SerializeField]
    private RawImage m_image;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private Text m_textLevel;

    public void TakePhoto(int world)
    {
        PhotoBooth.Instance.TakePhotoForWorld(world,
        texture =>
        {
            // The texture comes back in a callback, so the image is checked before it is used.
            if (m_image != null)
            {
                m_image.texture = texture;
            }
        });
        m_text.text = BossNames.GetNameForWorld(world);
        // The index is zero-based, so world 0 shows as level 1.
        m_textLevel.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Generic.Level"), world + 1);
    }
}
