using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays level chunks end to end at their connectors ahead of the hero and removes those left
/// behind. Chunks come from the first sequence (the tutorial, until it is done), then from random
/// sequences, block by block.
/// </summary>
public class LevelController : MonoBehaviour
{
    private class PlacedChunk
    {
        public LevelChunk Chunk;
        public LevelChunk Prefab;
        public bool Tutorial;
        public Vector3 EndPosition;
        public Quaternion EndRotation;
    }

    [SerializeField] private LevelChunkSequence _firstSequence;
    [SerializeField] private LevelChunkSequence[] _sequences;
    [SerializeField] private LevelChunk _emptyChunk;
    [SerializeField] private LevelChunk _landZoneChunk;
    [SerializeField] private LevelChunk _playAgainChunk;
    [SerializeField] private float _aheadDistance = 120f;
    [SerializeField] private float _behindDistance = 20f;
    [SerializeField] private string _misteryBoxTag = "MisteryBox";

    private readonly List<PlacedChunk> _placed = new List<PlacedChunk>();
    // Chunks taken out by an insertion, laid again before new ones are chosen.
    private readonly List<PlacedChunk> _pending = new List<PlacedChunk>();
    private Transform _hero;
    private MovementController _heroController;
    private MagicBoxTimer _misteryBoxTimer;
    private Vector3 _nextPosition;
    private Quaternion _nextRotation;
    private float _distance;
    private LevelChunkSequence _sequence;
    private LevelChunkSequence.Block _block;
    private int _blockIndex;
    private int _repetitionsLeft;
    private LevelChunk _lastPrefab;
    private bool _tutorial;

    public bool FlyingMode { get; set; }
    public bool SkipFirstSequence { get; private set; }

    public string CurrentChunkId
    {
        get
        {
            int index = CurrentIndex();
            return index >= 0 ? _placed[index].Prefab.name : string.Empty;
        }
    }

    private void Start()
    {
        _heroController = FindObjectOfType(typeof(MovementController)) as MovementController;
        _hero = _heroController != null ? _heroController.transform : transform;
        _misteryBoxTimer = _heroController != null ? _heroController.GetComponent<MagicBoxTimer>() : null;

        SkipFirstSequence = _firstSequence == null || (RunnerApp.Instance != null && RunnerApp.Instance.PlayerProfile.TutorialDone);
        _tutorial = !SkipFirstSequence;
        _sequence = _tutorial ? _firstSequence : null;
        _nextPosition = transform.position;
        _nextRotation = transform.rotation;
    }

    private void Update()
    {
        // The run starts on a free chunk. Laid from Update, once the mystery box timer has started.
        if (_placed.Count == 0 && _emptyChunk != null)
        {
            Place(_emptyChunk, _tutorial);
        }
        while (_nextPosition.z < _hero.position.z + _aheadDistance)
        {
            float z = _nextPosition.z;
            if (!PlaceNext() || _nextPosition.z <= z)
            {
                break;
            }
        }

        while (_placed.Count > 1 && _placed[0].EndPosition.z < _hero.position.z - _behindDistance)
        {
            Remove(0);
        }

        int current = CurrentIndex();
        if (_tutorial && current >= 0 && !_placed[current].Tutorial)
        {
            CompleteTutorial();
        }
    }

    private void CompleteTutorial()
    {
        _tutorial = false;
        if (RunnerApp.Instance != null)
        {
            RunnerApp.Instance.PlayerProfile.TutorialDone = true;
        }
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.TutorialCompleted();
        }
    }

    public List<LevelChunk> NextVisibleChunks()
    {
        List<LevelChunk> chunks = new List<LevelChunk>();
        for (int i = Mathf.Max(CurrentIndex(), 0); i < _placed.Count; i++)
        {
            chunks.Add(_placed[i].Chunk);
        }
        return chunks;
    }

    /// <summary>
    /// Puts an empty chunk right after the hero's chunk and returns where the hero can come back.
    /// </summary>
    public Vector3 InsertEmptyChunk()
    {
        PlacedChunk placed = Insert(_emptyChunk, false);
        return placed != null ? placed.Chunk.transform.position : _hero.position;
    }

    public void InsertLandZoneChunk()
    {
        Insert(_landZoneChunk, false);
    }

    /// <summary>
    /// In a tutorial chunk: puts the play-again chunk after it, then the same tutorial chunk again.
    /// Gives the play-again chunk's start and end.
    /// </summary>
    public bool InsertPlayAgainChunk(out Vector3 start, out float endZ)
    {
        start = Vector3.zero;
        endZ = 0f;
        int current = CurrentIndex();
        if (_playAgainChunk == null || current < 0 || !_placed[current].Tutorial)
        {
            return false;
        }

        PlacedChunk placed = Insert(_playAgainChunk, true);
        start = placed.Chunk.transform.position;
        endZ = placed.EndPosition.z;
        return true;
    }

    private PlacedChunk Insert(LevelChunk prefab, bool repeatCurrent)
    {
        int current = CurrentIndex();
        if (prefab == null || current < 0)
        {
            return null;
        }

        List<PlacedChunk> again = new List<PlacedChunk>();
        if (repeatCurrent)
        {
            again.Add(new PlacedChunk { Prefab = _placed[current].Prefab, Tutorial = _placed[current].Tutorial });
        }
        while (_placed.Count > current + 1)
        {
            again.Add(new PlacedChunk { Prefab = _placed[current + 1].Prefab, Tutorial = _placed[current + 1].Tutorial });
            _distance -= _placed[current + 1].Chunk.Distance;
            Remove(current + 1);
        }
        _pending.InsertRange(0, again);

        _nextPosition = _placed[current].EndPosition;
        _nextRotation = _placed[current].EndRotation;
        return Place(prefab, _placed[current].Tutorial);
    }

    private bool PlaceNext()
    {
        if (_pending.Count > 0)
        {
            PlacedChunk pending = _pending[0];
            _pending.RemoveAt(0);
            Place(pending.Prefab, pending.Tutorial);
            return true;
        }

        LevelChunk prefab = FlyingMode && _emptyChunk != null ? _emptyChunk : NextPrefab();
        if (prefab == null)
        {
            return false;
        }
        Place(prefab, _tutorial && _sequence == _firstSequence);
        return true;
    }

    private PlacedChunk Place(LevelChunk prefab, bool tutorial)
    {
        // Pooled: coins, letters, boxes and obstacles of a reused chunk come back through PoolReset.
        GameObject go = SceneGameObjectPool.Manager.Instantiate(prefab.gameObject, _nextPosition, _nextRotation);
        LevelChunk chunk = go.GetComponent<LevelChunk>();
        Transform connector = chunk.Connectors[Random.Range(0, chunk.Connectors.Length)];

        PlacedChunk placed = new PlacedChunk { Chunk = chunk, Prefab = prefab, Tutorial = tutorial, EndPosition = connector.position, EndRotation = connector.rotation };
        _placed.Add(placed);
        _nextPosition = connector.position;
        _nextRotation = connector.rotation;
        _distance += chunk.Distance;
        _lastPrefab = prefab;
        ShowMisteryBoxes(go);
        return placed;
    }

    private void Remove(int index)
    {
        SceneGameObjectPool.Manager.Destroy(_placed[index].Chunk.gameObject, 0f);
        _placed.RemoveAt(index);
    }

    private int CurrentIndex()
    {
        float z = _hero != null ? _hero.position.z : 0f;
        for (int i = 0; i < _placed.Count; i++)
        {
            if (z < _placed[i].EndPosition.z)
            {
                return i;
            }
        }
        return _placed.Count - 1;
    }

    /// <summary>
    /// Walks the blocks of the current sequence in order; a block inside its distance window is
    /// taken with its chance and gives between its min and max repetitions of chunks. After the
    /// last block another sequence is drawn.
    /// </summary>
    private LevelChunk NextPrefab()
    {
        for (int tries = 0; tries < 100; tries++)
        {
            if (_block != null && _repetitionsLeft > 0)
            {
                _repetitionsLeft--;
                LevelChunk chunk = PickChunk(_block);
                if (chunk != null)
                {
                    return chunk;
                }
                _repetitionsLeft = 0;
            }

            if (_sequence == null || _blockIndex >= _sequence.Blocks.Count)
            {
                if (_sequences == null || _sequences.Length == 0)
                {
                    _sequence = null;
                    return _emptyChunk;
                }
                _sequence = _sequences[Random.Range(0, _sequences.Length)];
                _blockIndex = 0;
                continue;
            }

            _block = _sequence.Blocks[_blockIndex++];
            bool inWindow = _distance >= _block.MinDistance && (_block.MaxDistance <= 0f || _distance <= _block.MaxDistance);
            _repetitionsLeft = inWindow && _block.Chance > 0f && Random.value <= _block.Chance
                ? Random.Range(_block.MinRepetitions, Mathf.Max(_block.MinRepetitions, _block.MaxRepetitions) + 1)
                : 0;
        }
        return _emptyChunk;
    }

    /// <summary>
    /// A weighted draw among the block's chunks that suit the hero's speed (a max speed of 0 sets
    /// no limit) and do not repeat the last chunk when they may not.
    /// </summary>
    private LevelChunk PickChunk(LevelChunkSequence.Block block)
    {
        float speed = _heroController != null ? _heroController.Speed : 0f;
        List<LevelChunkSequence.BlockChunk> choices = new List<LevelChunkSequence.BlockChunk>();
        float total = 0f;
        foreach (LevelChunkSequence.BlockChunk choice in block.Chunks)
        {
            LevelChunk prefab = choice.Prefab;
            if (prefab != null && choice.RandomWeight > 0f && speed >= prefab.MinPlayerSpeed
                && (prefab.MaxPlayerSpeed <= 0f || speed <= prefab.MaxPlayerSpeed) && (prefab.CanRepeat || prefab != _lastPrefab))
            {
                choices.Add(choice);
                total += choice.RandomWeight;
            }
        }

        float pick = Random.value * total;
        foreach (LevelChunkSequence.BlockChunk choice in choices)
        {
            pick -= choice.RandomWeight;
            if (pick <= 0f)
            {
                return choice.Prefab;
            }
        }
        return choices.Count > 0 ? choices[choices.Count - 1].Prefab : null;
    }

    /// <summary>
    /// Each mystery box of a new chunk shows with the config's chance, scaled by the box timer's
    /// ramp and doubled by the daily event for more boxes.
    /// </summary>
    private void ShowMisteryBoxes(GameObject chunk)
    {
        if (_misteryBoxTimer == null)
        {
            return;
        }

        float chance = MagicBoxTimer.GetMisteryBoxChance() * (RunnerApp.Instance != null ? RunnerApp.Instance.MysteryBoxChance : 1f);
        if (DailyEventsManager.Instance != null && DailyEventsManager.Instance.MysteryBoxChanceInceasedEnabled)
        {
            chance *= 2f;
        }
        foreach (Transform child in chunk.GetComponentsInChildren<Transform>(true))
        {
            if (child.gameObject.tag == _misteryBoxTag)
            {
                child.gameObject.SetActive(Random.value < chance);
            }
        }
    }
}
