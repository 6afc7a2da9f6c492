/*
 * Base for menu screens that exposes the serialized ScreenID. By default both OnBackPressed and
 * OnBlackClicked call ScreenManager.Instance.PopScreen, and subclasses override them to change
 * that.
 */
using DradaVia.UI;
using UnityEngine;

namespace UI
{
    public class Screen : MonoBehaviour
    {
        [SerializeField] private ScreenID m_screenID;
        [SerializeField] protected UIAnimator m_uiAnimator = null;

        public ScreenID GetScreenID()
        {
            return m_screenID;
        }

        public virtual void OnBackPressed()
        {
            ScreenManager.Instance.PopScreen();
        }

        public virtual void OnBlackClicked()
        {
            ScreenManager.Instance.PopScreen();
        }
    }
}
