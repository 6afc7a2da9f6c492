/*
 * The chunk tables that ScenarioManager builds scenarios from, generated from the chunk scenes
 * (MiniCore > AddChunkDefinitions): the starter, in-between and final chunk scenes, the hand-made
 * and simple level lists, the chunk scenes by difficulty, the body size per scenario, how often
 * the difficulty rises, the seed offset, and the offsets put between chained chunks.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Chunks
{
    public const string StarterChunk = "Chunk_Start";
    public const string InBetweenChunk = "Chunk_Between";
    public const string FinalChunk = "Chunk_End";

    public static readonly string[] SimpleLevels = { "Chunk_Easy_01", "Chunk_Easy_02", "Chunk_Medium_01" };

    public static readonly List<string>[] LevelOverride =
    {
        new List<string> { "Chunk_Easy_01" },
        new List<string> { "Chunk_Easy_02", "Chunk_Easy_01" }
    };

    public static readonly List<string>[] ChunksByDifficulty =
    {
        new List<string> { "Chunk_Easy_01", "Chunk_Easy_02" },
        new List<string> { "Chunk_Medium_01", "Chunk_Medium_02" },
        new List<string> { "Chunk_Hard_01", "Chunk_Hard_02" }
    };

    public static readonly int[] ScenarioSizes = { 1, 2, 2, 3 };

    public const int IncreaseDifficultEveryXLevels = 3;
    public const int RandomSeedFudge = 17;

    public static readonly Vector3 SCENARIO_START_OFFSET = Vector3.zero;
    public static readonly Vector3 CHUNK_BETWEEN_OFFSET = Vector3.zero;
    public static readonly Vector3 CHUNK_START_OFFSET = Vector3.zero;
}
