/*
 * Keeps a serialized table from component types to prefab paths and asset bundle names in three
 * parallel lists, where one index marks one entry. Add appends to all three lists together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WellaLor
{
  
  [Serializable]
  public class ScreenManagerDictionaryScriptableObject : ScriptableObject
  {
    [SerializeField]
    public List<string> keys = new List<string>();

    [SerializeField]
    public List<string> values = new List<string>();

    [SerializeField]
    public List<string> labels = new List<string>();

    /// <summary>
    /// Scans the keys one by one and returns the first match, or -1 when the type is absent.
    /// </summary>
    public int ContainsAndGetIndex(Type searchKey)
    {
      var searchKeyShortName = searchKey.AssemblyQualifiedName;
      for (int i = 0; i < keys.Count; i++)
      {
        if (keys[i] == searchKeyShortName)
        {
          return i;
        }
      }

      return -1;
    }

    public void Sort()
    {
      // Reorders values and labels against the unsorted keys first, so sorting keys last keeps
      // each entry's pairing.
      values = values.SortLike(keys).ToList<string>();
      labels = labels.SortLike(keys).ToList<string>();
      keys.Sort();
    }

    public void UpdateAt(int indexAt, string prefabPath, string assetBundleName)
    {
      values[indexAt] = prefabPath;
      labels[indexAt] = assetBundleName;
    }


    /// <summary>
    /// Does not check for duplicates.
    /// </summary>
    public void Add(Type prefabCompType, string prefabPath, string assetBundleName)
    {
      keys.Add(prefabCompType.AssemblyQualifiedName);
      values.Add(prefabPath);
      labels.Add(assetBundleName);
    }


  }
}
