/*
 * Bundles the three objects of one multiplier effect. Each constructed set takes a new id from
 * BoardTileMultiplier.ID, which the pool uses to block duplicates.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public struct ScoreMultiplierEffects {
  public GameObject flare;
  public GameObject particle;
  public GameObject tileBorder;
  public int id;

  public ScoreMultiplierEffects(GameObject flare, GameObject particle, GameObject tileBorder) {
    this.id = BoardTileMultiplier.ID++;
    this.flare = flare;
    this.particle = particle;
    this.tileBorder = tileBorder;
  }
}
