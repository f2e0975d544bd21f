using System.Collections.Generic;

namespace commonInfra.Unity.LootTable
{
    /// <summary>Items with integer weights; a draw picks each item with probability weight / total weight.</summary>
    public class GenericLootTable<T>
    {
        private readonly List<KeyValuePair<T, int>> entries = new List<KeyValuePair<T, int>>();
        private int totalWeight = 0;

        /// <summary>A weight of 0 or less never gets picked.</summary>
        public void AddEntry(T item, int weight)
        {
            if (weight < 0) weight = 0;
            entries.Add(new KeyValuePair<T, int>(item, weight));
            totalWeight += weight;
        }

        /// <summary>The default of T when the table is empty or has no weight.</summary>
        public T ChooseWeightedRandomItem()
        {
            if (totalWeight <= 0) return default(T);
            int roll = PSUtil.getRandomIntInRange(0, totalWeight);
            foreach (KeyValuePair<T, int> entry in entries)
            {
                if (roll < entry.Value) return entry.Key;
                roll -= entry.Value;
            }
            return entries[entries.Count - 1].Key;
        }
    }
}
