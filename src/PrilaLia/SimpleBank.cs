/*
 * Keeps the player's coin balance in memory, saves it under the "Bank" preferences key after every
 * change, and broadcasts the new value through MoneyValueChanged so listeners can refresh.
 */
using DradaVia.Utils;
using UnityEngine;

namespace PrilaLia
{
    public class SimpleBank : MonoSingleton<SimpleBank>
    {
        public const string PREFS_BANK = "Bank";

        public delegate void LongDelegate(long longInteger);
        public static LongDelegate MoneyValueChanged;

        long m_money;

        public long Money => m_money;

        /// <summary>
        /// Static so it can be raised without an instance; with no subscribers nothing happens.
        /// </summary>
        public static void SendMoneyValueChanged(long newValue)
        {
            if (MoneyValueChanged != null)
            {
                MoneyValueChanged(newValue);
            }
        }

        protected override void Init()
        {
            m_money = PlayerPrefsExtension.GetLong(PREFS_BANK, 0);

            SendMoneyValueChanged(m_money);
        }

        /// <summary>
        /// The amount is added as given, so a negative value lowers the balance.
        /// </summary>
        public void AddMoney(long money)
        {
            m_money = m_money + money;

            PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);
            SendMoneyValueChanged(m_money);
        }

        public void OverrideMoney(long money)
        {
            m_money = money;

            PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);
            SendMoneyValueChanged(m_money);
        }

        /// <summary>
        /// Deducts only when the balance covers the cost: with 100 coins, a cost of 30 leaves 70
        /// and returns true, while 150 returns false and changes nothing.
        /// </summary>
        public bool Purchase(long cost)
        {
            if (m_money >= cost)
            {
                m_money = m_money - cost;
                PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);
                SendMoneyValueChanged(m_money);
                return true;
            }

            return false;
        }

        public bool CanAfford(long cost)
        {
            return m_money >= cost;
        }
    }
}
