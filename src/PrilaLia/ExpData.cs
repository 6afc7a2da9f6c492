/*
 * An asset listing an XP target per level. Experience reads entry n as the target while at level n
 * and treats the array length as the maximum level.
 */
using UnityEngine;

namespace PrilaLia
{
    [CreateAssetMenu( fileName = "ExpData", menuName = "PrilaLia/Experience data", order = 1 )]
    public class ExpData : ScriptableObject
    {
        #region Structs
        [System.Serializable]
        public struct LevelData
        {
            public int nextLevelXP;
        }
        #endregion

        #region Variables
        public LevelData[] levelData;
        #endregion
    }
}
