/*
 * Reveals a message in a UI Text one step at a time with a short pause between steps, can play a
 * typing sound, and calls a callback when done. SetText cancels any running reveal and starts
 * TypeText. FinishMessage cancels the reveal and shows the whole message without calling the
 * callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrilaLia
{
    public class TextWriter : MonoBehaviour
    {
        // Our message to display
        private string m_message;

        [SerializeField]
        private Text m_textComp;

        // Time to wait before adding the next letter
        private float m_letterPause = 0.015f;

        /// <summary>
        /// Flips after every step, so the sound plays on every second step, starting with the
        /// second.
        /// </summary>
        private bool m_sound;

        // A little setup
        private void Awake()
        {
            if (m_textComp == null)
            {
                m_textComp = GetComponent<Text>();
            }
        }

        public void FinishMessage()
        {
            StopAllCoroutines();
            m_textComp.text = m_message;
        }

        public void SetText(string text, System.Action callback = null)
        {
            StopAllCoroutines();
            m_textComp.text = string.Empty;
            m_message = text;

            StartCoroutine(TypeText(callback));
        }

        public void ClearMessage()
        {
            m_textComp.text = string.Empty;
        }

        private IEnumerator TypeText(System.Action callback)
        {
            char[] characters = m_message.ToCharArray();

            for (int i = 0; i < characters.Length; i++)
            {
                char letter = characters[i];

                m_textComp.text += letter;

                // Check if its a rich text formatting tag.
                if (letter == '<' && m_textComp.supportRichText && i + 2 < characters.Length && characters[i + 2] == '>')
                {
                    // A tag whose name is one character, such as <b>, is added together with its
                    // content and closing tag in one step. For "a<b>hi</b>", the second step adds
                    // "<b>hi</b>" and i jumps to the final '>'. With no matching closing tag, only
                    // '<' is added and typing continues letter by letter.
                    char c = characters[i + 1];
                    bool shouldCheck = true;
                    for (int j = i + 2; j < characters.Length && shouldCheck != false; j++)
                    {
                        if (j + 3 < characters.Length && characters[j] == '<' && characters[j + 1] == '/' && characters[j + 2] == c)
                        {
                            for (int k = i + 1; k <= j + 3; k++)
                            {
                                m_textComp.text += characters[k];
                            }

                            i = j + 3;
                            shouldCheck = false;
                        }
                    }
                }

                if (m_sound)
                {
                    // Play typing sound here
                    DradaVia.Umbrella.Instance.Audio.PlaySFX(DradaVia.Umbrella.Instance.Audio.AudioSoundList.Talk, 0, true, false, null, 2, 1.0f);
                }

                m_sound = !m_sound;

                yield return new WaitForSeconds(m_letterPause);
            }

            callback?.Invoke();
        }
    }
}
