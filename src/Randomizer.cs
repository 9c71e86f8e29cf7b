/*
 * Picks random indexes in [0, capacity) while avoiding the most recent storedCapacity picks, so a
 * value does not repeat too soon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Randomizer {
    public int capacity;
    public int storedCapacity;

    private List<int> lastIndexes;

    public Randomizer(int capacity, int storedCapacity = -1) {
        this.capacity = capacity;
        this.storedCapacity = storedCapacity;
        if(this.storedCapacity == -1) {
            // By default half the capacity is used, rounded down, so a capacity of 5 remembers 2
            // picks.
            this.storedCapacity = (int)((float)this.capacity / 2f);
        }
        lastIndexes = new List<int>();
    }

    /// <summary>
    /// With capacity 4 and storedCapacity 2, the picks 1 and 3 are remembered, so the next pick
    /// comes from {0, 2}. If it is 0, the oldest entry, 1, is dropped, leaving [3, 0].
    /// storedCapacity must stay below capacity, or the available list goes empty and the lookup
    /// throws.
    /// </summary>
    public int GetNextIndex() {
        List<int> availableIndexes = new List<int>();
        for(int i = 0; i < capacity; i++) {
            if(!lastIndexes.Contains(i)) {
                availableIndexes.Add(i);
            }
        }

        int randomIndex = availableIndexes[Random.Range(0, availableIndexes.Count)];
        lastIndexes.Add(randomIndex);
        if(lastIndexes.Count > storedCapacity) {
            lastIndexes.RemoveAt(0);
        }
        return randomIndex;
    }
}
