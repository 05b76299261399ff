/*
 * Serializable pair of cursor and marker prefab references.
 */
using UnityEngine;

namespace BRIREVAN.Boards {
  [System.Serializable]
  public class BoardPrefabs {
    public GameObject cursor;
    public GameObject marker;
  }
}
