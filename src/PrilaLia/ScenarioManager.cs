/*
 * Builds each level by additively loading scene chunks. Each level gets a starter chunk, then a
 * body chosen from hand-authored lists, a difficulty table or a difficulty scaled from the level
 * index, then a final chunk. Each chunk scene's Chunk component places itself at NextChunkPosition
 * on Awake and calls RegisterChunk, which moves that position past its end point, so chunks chain
 * in load order. Loaded scene names and chunk roots are tracked per scenario index so one level,
 * or all of them, can be destroyed and unloaded later. Callbacks fire a frame after loading or
 * cleaning.
 */
using UnityEngine;
using DradaVia.Utils;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

namespace PrilaLia
{
    public class ScenarioManager : MonoSingleton<ScenarioManager>
    {
        /// <summary>
        /// Chooses how GenerateScenario fills the body between the starter and final chunks;
        /// hand-authored Chunks.LevelOverride lists win over both difficulty modes.
        /// </summary>
        public enum Loader
        {
            OVERRIDE_DIFFICULTY,
            LOAD_SIMPLE,
            SCALE_DIFFICULTY
        }

        [SerializeField]
        Loader m_loader = Loader.OVERRIDE_DIFFICULTY;

        [Header("Only use if OVERRIDE_DIFFICULTY selected")]
        [SerializeField]
        ScenarioDifficulty m_difficultyOverride = null;

        [Header("Only use if SCALE_DIFFICULTY selected")]
        [SerializeField]
        bool m_assureEveryChunk = false;

        // Scale difficulty values
        int[] m_difficultyArray;
        /// <summary>
        /// Scenario index that newly awakened chunks are registered under; set when a generation
        /// call starts.
        /// </summary>
        int m_loadingScenario = 0;

        Vector3 m_lastPosition = Vector3.zero;
        /// <summary>
        /// Start of the current scenario, used as the zero end of CalculateProgress.
        /// </summary>
        Vector3 m_firstPosition = Vector3.zero;

        /// <summary>
        /// Both keyed by scenario index: the scene names loaded for it and the chunk components
        /// that registered for it.
        /// </summary>
        Dictionary<int, List<string>> m_loadedChunkNames = new Dictionary<int, List<string>>();
        Dictionary<int, List<Chunk>> m_loadedChunkRoots = new Dictionary<int, List<Chunk>>();
        /// <summary>
        /// Count of body chunks per scenario, kept even after the scenario is cleaned.
        /// </summary>
        Dictionary<int, int> m_levelSizes = new Dictionary<int, int>();

        public static Vector3 NextChunkPosition => s_instance.m_lastPosition;
        public static Vector3 CurrentChunkPosition => s_instance.m_firstPosition;

        public void CleanScenario(int index, Action callback)
        {
            this.StartCoroutine(CleanCoroutine(callback, index));
        }

        public void CleanAll(Action callback)
        {
            this.StartCoroutine(CleanCoroutine(callback, -1));
        }

        /// <summary>
        /// Fraction of the vertical distance from the scenario start to the next chunk position:
        /// start y 0, end y 200 and position 50 give 0.25. Not clamped, and 0 before any position
        /// is set.
        /// </summary>
        public float CalculateProgress(float position)
        {
            if (m_lastPosition.y == 0 && m_firstPosition.y == 0)
            {
                return 0;
            }

            return (position - m_firstPosition.y) / (m_lastPosition.y - m_firstPosition.y);
        }

        /// <summary>
        /// Throws KeyNotFoundException when no chunk registered for that level or it has been
        /// cleaned.
        /// </summary>
        public List<Chunk> GetChunksForLevel(int levelIndex)
        {
            return this.m_loadedChunkRoots[levelIndex];
        }

        protected override void Init()
        { }

        public void Configure(Loader loader, ScenarioDifficulty difficulty = null, bool assureEveryChunk = false)
        {
            m_loader = loader;
            m_difficultyOverride = difficulty;
            m_assureEveryChunk = assureEveryChunk;
        }
        public int GetScenarioSize(int index)
        {
            return m_levelSizes[index];
        }

        /// <summary>
        /// An index of -1 clears every scenario. The one-frame wait lets Destroy, which Unity
        /// applies at the end of the frame, take effect before the callback; the asynchronous scene
        /// unloads are not waited on.
        /// </summary>
        IEnumerator CleanCoroutine(Action levelCleanCallback, int index)
        {
            // Unload all scene chunks
            if (index == -1)
            {
                foreach (KeyValuePair<int, List<string>> keyPair in m_loadedChunkNames)
                {
                    this.UnloadScenario(keyPair.Key);
                }

                m_loadedChunkRoots.Clear();
                m_loadedChunkNames.Clear();
            }
            // Only the reqeuested level
            else
            {
                this.UnloadScenario(index);
                m_loadedChunkNames.Remove(index);
                m_loadedChunkRoots.Remove(index);
            }

            yield return null;

            if (levelCleanCallback != null)
            {
                levelCleanCallback();
            }
        }

        /// <summary>
        /// Scene names are unloaded only when at least one chunk registered for the index;
        /// destroying the chunk roots also removes their children.
        /// </summary>
        void UnloadScenario(int index)
        {
            // If the scenario has loaded chunks
            if (m_loadedChunkRoots.ContainsKey(index))
            {
                // Destory parent objects
                // Children should follow
                foreach (Chunk chunkRoot in m_loadedChunkRoots[index])
                {
                    Destroy(chunkRoot.gameObject);
                }

                // Then unload scene chunks the chunk roots belong to
                foreach (string chunkName in m_loadedChunkNames[index])
                {
                    SceneManager.UnloadSceneAsync(chunkName);
                }
            }
        }

        /// <summary>
        /// Queues the additive loads for a whole scenario and resets its body-chunk count. The
        /// chunks are placed and registered only when their scenes finish loading, so
        /// m_loadingScenario must not change before then.
        /// </summary>
        public void GenerateScenario(int scenarioIndex, Action scenarioLoaded, bool resetPosition = false)
        {
            m_loadingScenario = scenarioIndex;

            if (m_levelSizes.ContainsKey(scenarioIndex))
            {
                m_levelSizes[scenarioIndex] = 0;
            }
            else
            {
                m_levelSizes.Add(scenarioIndex, 0);
            }

            // Position
            if (resetPosition)
            {
                m_lastPosition = Vector3.zero;
                m_firstPosition = Vector3.zero;
            }
            else
            {
                // Without a reset the new scenario starts where the previous one ended, so levels
                // chain in world space.
                m_firstPosition = m_lastPosition;
            }

            // Applied before the starter chunk wakes, so the starter is placed this offset past
            // the start.
            m_lastPosition += Chunks.SCENARIO_START_OFFSET;

            LoadChunk(Chunks.StarterChunk, scenarioIndex);

            if (m_loader == Loader.LOAD_SIMPLE)
            {
                // Indices past the simple list load its last entry.
                int simpleIndex = scenarioIndex;
                if (simpleIndex >= Chunks.SimpleLevels.Length)
                {
                    simpleIndex = Chunks.SimpleLevels.Length - 1;
                }

                string chunkName = Chunks.SimpleLevels[simpleIndex];
                this.LoadChunk(chunkName, scenarioIndex);
                this.LoadChunk(Chunks.InBetweenChunk, scenarioIndex);
            }
            else
            {
                // Is there any levels define to load in the Chunks class?
                if (scenarioIndex < Chunks.LevelOverride.Length)
                {
                    // In-between chunks go only between entries, never before the first; each
                    // entry counts toward the level size.
                    for (int i = 0; i < Chunks.LevelOverride[scenarioIndex].Count; ++i)
                    {
                        if (i != 0)
                        {
                            this.LoadChunk(Chunks.InBetweenChunk, scenarioIndex);
                        }

                        this.LoadChunk(Chunks.LevelOverride[scenarioIndex][i], scenarioIndex);

                        ++m_levelSizes[scenarioIndex];
                    }
                }
                else if (m_loader == Loader.OVERRIDE_DIFFICULTY)
                {
                    // Can we take from levels using difficulty override
                    if (m_difficultyOverride != null)
                    {
                        // With no override asset or no entry for this index, only the starter and
                        // final chunks load; chunks picked here get no in-between chunks and are
                        // not counted in the level size.
                        if (scenarioIndex < m_difficultyOverride.Levels.Length)
                        {
                            int chunkCount = m_difficultyOverride.Levels[scenarioIndex].m_chunkDifficulties.Length;
                            for (int i = 0; i < chunkCount; ++i)
                            {
                                int difficulty = (int)m_difficultyOverride.Levels[scenarioIndex].m_chunkDifficulties[i];

                                // Picks one random chunk from the bucket for each listed
                                // difficulty; that bucket must be non-empty.
                                int randomSelect = UnityEngine.Random.Range(0, Chunks.ChunksByDifficulty[difficulty].Count);
                                string levelName = Chunks.ChunksByDifficulty[difficulty][randomSelect];

                                this.LoadChunk(levelName, scenarioIndex);
                            }
                        }
                    }
                }
                // Otherwise a level should be instantiated to match the difficulty
                else if (m_loader == Loader.SCALE_DIFFICULTY)
                {
                    // Setup the array
                    this.GenerateDifficultyArray(scenarioIndex);
                    // Seeds the global generator from the index so the picks below repeat for the
                    // same index and difficulty array; every later UnityEngine.Random call is
                    // affected too.
                    UnityEngine.Random.InitState(scenarioIndex + Chunks.RandomSeedFudge);

                    int assuredIndex = -1;
                    if (m_assureEveryChunk)
                    {
                        UnityEngine.Random.Range(0, m_difficultyArray.Length);
                    }

                    for (int i = 0; i < m_difficultyArray.Length; ++i)
                    {
                        if(assuredIndex == i)
                        {
                            if(i!=0)
                            {
                                LoadChunk(Chunks.InBetweenChunk, scenarioIndex);
                            }

                            this.LoadChunk(this.AllLevelsGuarantee(), scenarioIndex);
                            ++m_levelSizes[scenarioIndex];
                        }

                        string chunkName = string.Empty;
                        // Start at the highest difficulty then check until we reach some that can fit our number
                        int difficultyLevel = m_difficultyArray[i];
                        // Walks buckets from the highest down and takes the first whose difficulty
                        // does not exceed the target: with buckets 0 to 2, a target of 4 uses
                        // bucket 2 and a target of 1 uses bucket 1.
                        for (int difficultyCheck = (Chunks.ChunksByDifficulty.Length - 1); difficultyCheck >= 0; --difficultyCheck)
                        {
                            if (difficultyLevel >= difficultyCheck)
                            {
                                //Randomly pick from the level chunckes with the correct difficulty
                                List<string> chunks = Chunks.ChunksByDifficulty[difficultyCheck];
                                chunkName = chunks[UnityEngine.Random.Range(0, chunks.Count)];
                                break;
                            }
                        }
                        
                        if(i != 0)
                        {
                            this.LoadChunk(Chunks.InBetweenChunk,scenarioIndex);
                        }
                        this.LoadChunk(chunkName, scenarioIndex);
                        ++m_levelSizes[scenarioIndex];
                    }
                }
            }

            this.LoadChunk(Chunks.FinalChunk, scenarioIndex);
            StartCoroutine(AfterSceneLoadedActions(scenarioLoaded));
        }

        public void GenerateSceneByName(int scenarioIndex, string sceneName, Action scenarioLoaded, bool resetPosition = false)
        {
            m_loadingScenario = scenarioIndex;

            // Position
            if (resetPosition)
            {
                m_lastPosition = Vector3.zero;
                m_firstPosition = Vector3.zero;
            }
            else
            {
                m_firstPosition = m_lastPosition;
            }

            LoadChunk(sceneName, scenarioIndex);
            StartCoroutine(AfterSceneLoadedActions(scenarioLoaded));
        }

        void LoadChunk(string sceneName, int scenarioIndex)
        {
            // Empty names are skipped; the name is recorded before loading so the scene can be
            // unloaded with its scenario.
            if (!string.IsNullOrEmpty(sceneName))
            {
                if (m_loadedChunkNames.ContainsKey(scenarioIndex))
                {
                    m_loadedChunkNames[scenarioIndex].Add(sceneName);
                }
                else
                {
                    List<string> loaded = new List<string>();
                    loaded.Add(sceneName);
                    m_loadedChunkNames.Add(scenarioIndex, loaded);
                }

                // Unity finishes this load on the next frame, and that is when the chunk's Awake
                // runs.
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            }
        }

        IEnumerator AfterSceneLoadedActions(Action scenarioLoaded)
        {
            // One frame lets the additive loads complete and their chunks register before the
            // callback runs.
            yield return null;
            if (null != scenarioLoaded)
            {
                scenarioLoaded();
            }
        }

        /// <summary>
        /// Next position is this chunk's position plus its end point plus the between and start
        /// offsets: a chunk at y 10 with end point y 50 puts the next at y 60 plus the offsets. The
        /// end point is added without rotation or scale.
        /// </summary>
        public void RegisterChunk(Chunk newChunk)
        {
            m_lastPosition = newChunk.transform.position + newChunk.EndPoint;
            m_lastPosition += Chunks.CHUNK_BETWEEN_OFFSET;
            m_lastPosition += Chunks.CHUNK_START_OFFSET;
            // Register to the parent list
            if (m_loadedChunkRoots.ContainsKey(m_loadingScenario))
            {
                m_loadedChunkRoots[m_loadingScenario].Add(newChunk);
            }
            else
            {
                List<Chunk> loaded = new List<Chunk>();
                loaded.Add(newChunk);
                m_loadedChunkRoots.Add(m_loadingScenario, loaded);
            }
        }

        void GenerateDifficultyArray(int scenarioIndex)
        {
            int size = GetLevelSize(scenarioIndex);
            int totalDifficulty = this.GetTotalDifficulty(scenarioIndex);

            m_difficultyArray = new int[size];

            if (size > 0)
            {
                for (int i = 0; i < size; ++i)
                {
                    // Random.Range with ints excludes the maximum, so each target runs from
                    // total-2 to total, floored at 0: a total of 3 gives 1 to 3, a total of 0
                    // always gives 0.
                    m_difficultyArray[i] = Mathf.Max(UnityEngine.Random.Range(totalDifficulty - 2, totalDifficulty + 1), 0);
                }

                //Reorganize the numbers randomly, so we do not get SnapShots this way
                int remaining = m_difficultyArray.Length;
                // Fisher-Yates shuffle: each slot from the end is swapped with a random slot at or
                // before it.
                while (remaining > 1)
                {
                    int i = UnityEngine.Random.Range(0, remaining);
                    remaining--;

                    int value = m_difficultyArray[remaining];
                    m_difficultyArray[remaining] = m_difficultyArray[i];
                    m_difficultyArray[i] = value;
                }
            }
        }

        public int GetLevelSize(int scenarioIndex)
        {
            // Indices past the table use its last entry, so ScenarioSizes must be non-empty.
            if (scenarioIndex < Chunks.ScenarioSizes.Length)
            {
                return Chunks.ScenarioSizes[scenarioIndex];
            }
            else
            {
                return Chunks.ScenarioSizes[Chunks.ScenarioSizes.Length - 1];
            }
        }

        int GetTotalDifficulty(int scenarioIndex)
        {
            // Integer division: with a step of 5, indices 0 to 4 give 0 and 5 to 9 give 1; the
            // step must be non-zero.
            return scenarioIndex / Chunks.IncreaseDifficultEveryXLevels;
        }

        string AllLevelsGuarantee()
        {
            string chunkName = string.Empty;
            return chunkName;
        }
    }
}
