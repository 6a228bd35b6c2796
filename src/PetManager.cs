/*
 * Holds the pet tables: weighted tier chances for normal and rare eggs, and evolve rules that turn
 * two pets into a random result. Opening an egg picks a tier by weight, then a random pet of that
 * tier from RunnerApp's pet list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PetManager : Manager<PetManager>
{
    [Serializable]
    public class PetTierChance
    {
        [SerializeField]
        private PetData.PetTier _tier;

        [SerializeField, Range(0, 1)]
        private float _chance;

        public PetData.PetTier Tier
        {
            get { return _tier; }
        }

        public float Chance
        {
            get { return _chance; }
        }
    }

    [Serializable]
    public class PetEvolve
    {
        [SerializeField, Range(0, 1)]
        private float _chance;

        [SerializeField]
        private List<PetData> _combineA;

        [SerializeField]
        private List<PetData> _combineB;

        [SerializeField]
        private List<PetData> _result;

        public float Chance
        {
            get { return _chance; }
        }

        public List<PetData> CombineA
        {
            get { return _combineA; }
        }

        public List<PetData> CombineB
        {
            get { return _combineB; }
        }

        public List<PetData> Result
        {
            get { return _result; }
        }
    }

    [SerializeField]
    private List<PetTierChance> _eggChance;

    [SerializeField]
    private List<PetTierChance> _rareEggChance;

    [SerializeField]
    private List<PetEvolve> _evolve;

    /// <summary>
    /// Rules are tried in list order; pet1 must be in CombineA and pet2 in CombineB, so swapping
    /// the arguments can give another result. Each matching rule rolls its own chance, the first
    /// that passes picks a random result, and null means no evolve.
    /// </summary>
    public PetData Evolve(PetData pet1, PetData pet2)
    {
        foreach (PetEvolve evolve in _evolve)
        {
            if (evolve.CombineA.Contains(pet1) &&
                evolve.CombineB.Contains(pet2) &&
                UnityEngine.Random.value < evolve.Chance)
            {
                int index = UnityEngine.Random.Range(0, evolve.Result.Count);
                return evolve.Result[index];
            }
        }

        return null;
    }

    /// <summary>
    /// Gathers partners from the CombineB lists of every rule with pet in CombineA; a partner
    /// listed by several rules appears several times.
    /// </summary>
    public List<PetData> PossibleCombinations(PetData pet)
    {
        List<PetData> combinations = new List<PetData>();

        foreach (PetEvolve evolve in _evolve)
        {
            if (evolve.CombineA.Contains(pet))
            {
                combinations.AddRange(evolve.CombineB);
            }
        }

        return combinations;
    }

    /// <summary>
    /// Reads the normal egg table only and returns the raw weight, not its share of the total.
    /// </summary>
    public float TierChance(PetData.PetTier tier)
    {
        PetTierChance chance = _eggChance.Find((PetTierChance p) => { return p.Tier == tier; });
        if (chance != null)
        {
            return chance.Chance;
        }

        return 0.0f;
    }

    public Color TierColor(PetData.PetTier tier)
    {
        switch (tier)
        {
            case PetData.PetTier.Rare:
                return new Color(0.9f, 0.8f, 0.1f);
            case PetData.PetTier.SuperRare:
                return new Color(0.4f, 0.6f, 0.25f);
            case PetData.PetTier.Legend:
                return new Color(1.0f, 0.6f, 0.2f);
            // Common and any other tier get this default colour.
            default:
                return new Color(0.0f, 0.6f, 0.9f);
        }
    }

    public PetData OpenEgg()
    {
        PetData.PetTier selectedTier = SelectTier(_eggChance);

        return OpenEggInternal(selectedTier);
    }

    public PetData OpenEgg(PetData.PetTier tier)
    {
        return OpenEggInternal(tier);
    }

    public PetData OpenRareEgg()
    {
        PetData.PetTier selectedTier = SelectTier(_rareEggChance);

        return OpenEggInternal(selectedTier);
    }

    private PetData OpenEggInternal(PetData.PetTier selectedTier)
    {
        // Picks uniformly among all pets of the chosen tier; if there are none, it warns and falls
        // back to the first pet in the list.
        var list = RunnerApp.Instance.Pets.FindAll((PetData p) => { return p.Tier == selectedTier; });

        if (list != null && list.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, list.Count);
        
            return list[index];
        }

        Debug.LogWarning("You must have at least one pet of each tier");
        return RunnerApp.Instance.Pets[0];
    }

    public PetData.PetTier SelectTier(bool rare)
    {
        return SelectTier(rare ? _rareEggChance : _eggChance);
    }

    /// <summary>
    /// Weighted pick: a value in [0, total] is walked down the list, subtracting each weight until
    /// it falls inside one. With weights 0.7, 0.2, 0.08, 0.02 and a value of 0.85, Common is passed
    /// leaving 0.15, which is below 0.2, so Rare wins.
    /// </summary>
    private PetData.PetTier SelectTier(List<PetTierChance> eggChance)
    {
        PetData.PetTier selectedTier = PetData.PetTier.Common;
        float total = 0.0f;

        foreach (var eggItem in eggChance)
        {
            total += eggItem.Chance;
        }

        float value = UnityEngine.Random.Range(0.0f, total);

        foreach (var eggItem in eggChance)
        {
            if (value < eggItem.Chance)
            {
                selectedTier = eggItem.Tier;
                break;
            }

            value -= eggItem.Chance;
        }

        // An empty table, or a value equal to the total since Random.Range includes its upper
        // bound for floats, matches no entry and returns Common.
        return selectedTier;
    }
}
