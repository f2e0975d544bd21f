/*
 * Pools sets of flare, particle and tile-border objects. GetParticleEffect reuses a queued set by
 * moving it under the given tile, or creates a new one. StoreParticleEffect queues a set again and
 * records its id in effectIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaLor;
using UnityEngine;

public static class BoardTileMultiplier {
	static Queue<ScoreMultiplierEffects> particleEffects = new Queue<ScoreMultiplierEffects>();
	public static int ID = 0;
  public static HashSet<int> effectIds = new HashSet<int>();

  // Take from pool
  public static ScoreMultiplierEffects GetParticleEffect(Transform parent, BoardTile b) {
    ScoreMultiplierEffects effects;

    if (particleEffects.Count > 0) {
      effects = particleEffects.Dequeue();

      // Unity's overloaded != treats destroyed objects as null, so a set with any destroyed part
      // is dropped, and the call recurses to get the next queued set or a new one.
      if (effects.flare != null && effects.particle != null && effects.tileBorder != null) {
        effects.flare.transform.SetParent(parent);
        effects.particle.transform.SetParent(parent);
        effects.tileBorder.transform.SetParent(parent.parent);
      }
      else {
        effects = GetParticleEffect(parent, b);
      }

      // The id leaves effectIds so this set can be stored again later.
      effectIds.Remove(effects.id);
    }
    else {
      var particle = MonoBehaviour.Instantiate(GameController.data.ParticleEffect, parent);
      var flare = MonoBehaviour.Instantiate(GameController.data.TileFlare, parent);
      var tileBorder = MonoBehaviour.Instantiate(GameController.data.TileBorder, parent.parent);

      effects = new ScoreMultiplierEffects(flare, particle, tileBorder);
    }

    return effects;
  }

  public static void StoreParticleEffect(ScoreMultiplierEffects effect, BoardTile b) {
    // Skips sets with destroyed parts and ids already queued, so one set is never queued twice.
    if (effect.flare != null && effect.particle != null && effect.tileBorder != null && !effectIds.Contains(effect.id)) {
      particleEffects.Enqueue(effect);
      effectIds.Add(effect.id);
    }
  }

  public static void ResetParticleEffectsQueue() {
    particleEffects.Clear();
  }
}
