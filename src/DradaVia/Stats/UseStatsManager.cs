/*
 * Counts how the game is used: boots, sessions, plays, the time since install and since the
 * session began, and the interstitials watched (counted by the ads). A boot starts a session, and
 * so does coming back after the game was paused for NEW_SESSION_PAUSE seconds or more. The counts
 * are kept in the use stats save bucket.
 */
using DradaVia.SaveData;
using DradaVia.Utils;
using UnityEngine;

namespace DradaVia.Stats
{
    public class UseStatsManager
    {
        private const float NEW_SESSION_PAUSE = 30 * 60;

        private readonly Umbrella.CoreAccess m_core;
        private float m_sessionStartTime;
        private float m_pauseTime = -1f;

        public UseStatsManager(Umbrella.CoreAccess core)
        {
            m_core = core;
        }

        public void RecordABoot()
        {
            if (m_core.GetLong(BucketUseStats.INSTALL_TIME, 0) == 0)
            {
                m_core.SetLong(BucketUseStats.INSTALL_TIME, TimeUtils.GetEpochTimeMills());
            }
            m_core.SetInt(BucketUseStats.BOOTS, GetNumberOfBoots() + 1);
            StartSession();
        }

        public void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                m_pauseTime = Time.realtimeSinceStartup;
            }
            else if (m_pauseTime >= 0f && Time.realtimeSinceStartup - m_pauseTime >= NEW_SESSION_PAUSE)
            {
                StartSession();
            }
        }

        private void StartSession()
        {
            m_sessionStartTime = Time.realtimeSinceStartup;
            m_core.SetInt(BucketUseStats.SESSIONS, GetNumberOfSessions() + 1);
            m_core.SaveBucketData();
        }

        public void RecordANewPlay()
        {
            m_core.SetInt(BucketUseStats.PLAYS, GetTotalNumberOfPlays() + 1);
        }

        public int GetNumberOfBoots()
        {
            return m_core.GetInt(BucketUseStats.BOOTS);
        }

        public int GetNumberOfSessions()
        {
            return m_core.GetInt(BucketUseStats.SESSIONS);
        }

        public int GetTotalNumberOfPlays()
        {
            return m_core.GetInt(BucketUseStats.PLAYS);
        }

        public int GetInterstitialsWatched()
        {
            return m_core.GetInt(BucketUseStats.INTERSTITIALS_WATCHED);
        }

        public long GetTimeSinceInstallTime()
        {
            return TimeUtils.GetEpochTimeMills() - m_core.GetLong(BucketUseStats.INSTALL_TIME, 0);
        }

        public long GetTimeSinceSessionStartTime()
        {
            return (long)((Time.realtimeSinceStartup - m_sessionStartTime) * 1000f);
        }
    }
}
