/*
 * The consent popup shown by GDPRManager. Configure fills the title, body, footer and accept texts
 * from the GDPRData's keys and clones the link button once per body link. Accepting stores the
 * consent and its time at the data's version, saves and closes.
 */
using DradaVia;
using DradaVia.UI;
using DradaVia.Utils;
using KWGDPR.GDPR;
using UnityEngine;
using UnityEngine.UI;

namespace KWGDPR.UI
{
    public class PopUpGDPR : PopUpBase
    {
        [SerializeField] private Text m_title;
        [SerializeField] private Text m_body;
        [SerializeField] private Text m_footer;
        [SerializeField] private Text m_acceptText;
        [SerializeField] private Button m_linkButton;

        private GDPRData m_data;

        public void Configure(GDPRData data)
        {
            var localisation = Umbrella.Instance.Localisation;
            m_data = data;
            m_title.text = localisation.GetLocalisedString(data.titleKey);
            m_footer.text = localisation.GetLocalisedString(data.footerKey);
            m_acceptText.text = localisation.GetLocalisedString(data.acceptButton);
            m_body.text = string.Empty;

            foreach (GDPRData.BodyLink bodyLink in data.bodyLinks)
            {
                m_body.text += localisation.GetLocalisedString(bodyLink.bodyKey) + "\n";
                Button linkButton = Instantiate(m_linkButton, m_linkButton.transform.parent);
                linkButton.GetComponentInChildren<Text>().text = localisation.GetLocalisedString(bodyLink.linkKey);
                string link = bodyLink.link;
                linkButton.onClick.AddListener(() => UnityEngine.Application.OpenURL(link));
            }
            m_linkButton.gameObject.SetActive(false);
        }

        public void OnAcceptPressed()
        {
            Umbrella.Instance.Core.SetBool("agreed_", true, m_data.version);
            Umbrella.Instance.Core.SetLong("time_agreed_", TimeUtils.GetEpochTimeMills(), m_data.version);
            Umbrella.Instance.Core.SaveBucketData();
            Close();
        }
    }
}
