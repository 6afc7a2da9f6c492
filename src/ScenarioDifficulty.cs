/*
 * Asset that lists a difficulty for each chunk of each level, graded in five steps from easy to
 * hard.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Scenario Difficulty Scriptable", menuName = "PrilaLia/Diffculty data", order = 1)]
public class ScenarioDifficulty : ScriptableObject
{
    public enum Difficulty
    {
        DIFFICULTY_EASY,
        DIFFICULTY_EASY_MEDIUM,
        DIFFICULTY_MEDIUM,
        DIFFICULTY_MEDIUM_HARD,
        DIFFICULTY_HARD,
    }

    [System.Serializable]
    public struct LevelDifficulty
    {
        public Difficulty[] m_chunkDifficulties;
    }

    /// <summary>
    /// One entry per level, each holding the difficulties of that level's chunks.
    /// </summary>
    public LevelDifficulty[] Levels;
}
