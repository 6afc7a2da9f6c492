/*
 * Runs a debug-build-only overlay that pages through debug pages, shows a smoothed frame-time and
 * FPS readout, and marks the menu button when game settings arrive. Pages are created from a
 * prefab by AddPage<T>. SetActivePage keeps only the page at m_currentPage active, and the
 * previous/next handlers wrap that index around the page list. The settings subscription made in
 * Awake is removed in OnDestroy, which also runs when Start destroys the object outside debug
 * builds.
 */
using DradaVia;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
    public class EllavioDebugMenu : MonoBehaviour
    {
        public class DebugButtonConfig
        {
            public string m_buttonDesc;
            public Action m_callBack;
            public Color m_buttonColour;
            public Color m_textColour;

            public DebugButtonConfig(string name, Action callback, Color buttonColour, Color textColour)
            {
                m_buttonDesc = name;
                m_callBack = callback;
                m_buttonColour = buttonColour;
                m_textColour = textColour;
            }
        }

        public class DebugTextConfig
        {
            public string m_textString;
            public Color m_colour;
            public int m_fontSize;
            public TextAnchor m_alignment;

            public DebugTextConfig(string text, Color colour, int fontSize, TextAnchor alignment)
            {
                m_textString = text;
                m_colour = colour;
                m_fontSize = fontSize;
                m_alignment = alignment;
            }
        }

        public class DebugInputFieldConfig
        {
            public string m_defaultText;
            public InputField.ContentType m_contentType;
            public Action<string> m_onEndEdit;

            public DebugInputFieldConfig(string defaultText, InputField.ContentType contentType, Action<string> onEndEdit)
            {
                m_defaultText = defaultText;
                m_contentType = contentType;
                m_onEndEdit = onEndEdit;
            }
        }

        [SerializeField] private GameObject m_menuContainer;
        [SerializeField] private Transform m_pageContainerTransform;
        [SerializeField] private Image m_menuButtonImage;
        [SerializeField] private Text m_menuButtonText;
        [SerializeField] private GameObject m_menuButtonVisual;
        [SerializeField] private GameObject m_prefabDebugPage;
        [SerializeField] private Text m_fpsText;

        /// <summary>
        /// Index into m_pages of the one page left active; the previous/next handlers keep it
        /// wrapping within the list.
        /// </summary>
        private int m_currentPage;
        private Canvas m_canvas;
        /// <summary>
        /// Exponential moving average of the unscaled frame time in seconds, used for the FPS
        /// readout.
        /// </summary>
        protected float m_deltaTime;
        private List<EllavioDebugPage> m_pages = new List<EllavioDebugPage>();

        private void Awake()
        {
            m_canvas = GetComponent<Canvas>();
            // The event is reached through its type, so the subscription outlives this object
            // unless OnDestroy removes it.
            MelneZo.GameSettings.GameSettingsEvents.GameSettingsUpdated += HandleGameSettingsUpdated;
        }

        protected virtual void Start()
        {
            // Awake has already subscribed by now, and the OnDestroy that follows Destroy removes
            // that subscription again.
            if (!Debug.isDebugBuild)
            {
                Destroy(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            MelneZo.GameSettings.GameSettingsEvents.GameSettingsUpdated -= HandleGameSettingsUpdated;
        }

        protected void Update()
        {
            if (m_fpsText != null)
            {
                // Each frame moves the average 10% toward the latest frame time: from 0.016 with a
                // 0.033 frame it becomes 0.0177, shown as "17.7 ms (56 fps)". It starts at zero,
                // so the first frames read far too high an FPS until the average settles.
                m_deltaTime += (Time.unscaledDeltaTime - m_deltaTime) * 0.1f;
                float msec = m_deltaTime * 1000f;
                float fps = 1f / m_deltaTime;
                m_fpsText.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            }
        }

        protected virtual void HandleGameSettingsUpdated()
        {
            // Turns the button green and labels it with the settings' abGroup value.
            m_menuButtonImage.color = new Color(0f, 1f, 0f, 1f);
            MelneZo.GameSettings.GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
            m_menuButtonText.text = gameSettings.abGroup;
        }

        public void SetMenuButtonVisible(bool vis)
        {
            m_menuButtonVisual.SetActive(vis);
        }

        protected void SetActivePage()
        {
            for (int i = 0; i < m_pages.Count; i++)
            {
                if (m_currentPage == i)
                {
                    m_pages[i].gameObject.SetActive(true);
                }
                else
                {
                    m_pages[i].gameObject.SetActive(false);
                }
            }
        }

        public void OnPrevPagePressed()
        {
            if (m_currentPage > 0)
            {
                m_currentPage--;
            }
            else
            {
                // Wraps from the first page to the last: with 3 pages, pressing previous on page 0
                // selects page 2.
                m_currentPage = m_pages.Count - 1;
            }
            SetActivePage();
        }

        public void OnNextPagePressed()
        {
            if (m_currentPage < m_pages.Count - 1)
            {
                m_currentPage++;
            }
            else
            {
                // Wraps from the last page to the first: with 3 pages, pressing next on page 2
                // selects page 0.
                m_currentPage = 0;
            }
            SetActivePage();
        }

        public void OnTogglePressed()
        {
            m_menuContainer.SetActive(!m_menuContainer.activeSelf);
            // Re-applies the shared button-visibility flag each time the menu is toggled.
            m_menuButtonVisual.SetActive(DebugMenuDebugPage.s_buttonVisible);
        }

        public void AddPage<T>(string pageName) where T : EllavioDebugPage
        {
            // Each page is a new prefab instance under the page container, with the requested page
            // component added and configured by name.
            GameObject pageObject = Instantiate(m_prefabDebugPage, m_pageContainerTransform);
            T page = pageObject.AddComponent<T>();
            page.Config(pageName);
            m_pages.Add(page);
            // Re-running the visibility pass hides the new page unless its index equals
            // m_currentPage, so the first page added is the one shown.
            SetActivePage();
        }
    }
}
