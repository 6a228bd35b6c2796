/*
 * Asset data for level generation: an ordered list of blocks, each holding weighted chunk prefabs
 * along with a chance, repetition limits and a distance range. It only stores inspector values and
 * exposes them through read-only properties; no selection logic lives here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelChunkSequence : ScriptableObject
{

    [SerializeField]
    private List<Block> _blocks;

    public List<Block> Blocks
    {
        get { return _blocks; }
    }

    [Serializable]
    public class BlockChunk
    {
        [SerializeField]
        private LevelChunk _prefab;

        /// <summary>
        /// The weight is limited to 0..1 in the inspector and defaults to 1, so an unedited entry
        /// has full weight.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        private float _randomWeight = 1.0f;

        public LevelChunk Prefab
        {
            get { return _prefab; }
        }

        public float RandomWeight
        {
            get { return _randomWeight; }
        }
    }
    

    [Serializable]
    public class Block
    {
        [SerializeField]
        private string _name = null;

        /// <summary>
        /// The chance is limited to 0..1 in the inspector and starts at 0 unless set.
        /// </summary>
        [Range(0,1)]
        [SerializeField]
        private float _chance;

        [SerializeField]
        [Range(0,100)]
        private int _minRepetitions;

        /// <summary>
        /// Repetition limits range from 0 to 100 in the inspector, and the maximum defaults to 0.
        /// </summary>
        [Range(0, 100)]
        [SerializeField]
        private int _maxRepetitions = 0;

        /// <summary>
        /// Both distance limits range from 0 to 10000 in the inspector and start at 0 unless set.
        /// </summary>
        [SerializeField]
        [Range(0, 10000)]
        private float _minDistance;

        [Range(0, 10000)]
        [SerializeField]
        private float _maxDistance;

        /// <summary>
        /// Each block holds its own list of weighted chunk entries, read through Chunks.
        /// </summary>
        [SerializeField]
        private List<BlockChunk> _chunks;

        public List<BlockChunk> Chunks
        {
            get { return _chunks; }
        }

        public float MinDistance
        {
            get { return _minDistance; }
        }

        public float MaxDistance
        {
            get { return _maxDistance; }
        }

        public int MinRepetitions
        {
            get { return _minRepetitions; }
        }

        public int MaxRepetitions
        {
            get { return _maxRepetitions; }
        }

        public float Chance
        {
            get { return _chance; }
        }
    }
}
