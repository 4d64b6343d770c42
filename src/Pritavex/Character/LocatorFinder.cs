/*
 * Turns a locator name into one of the Transforms listed in _locators on the target's
 * LocatorFinder. Names ending in "_*" pick from a numbered group sorted by its trailing number,
 * with the order wrapping around. Other names are matched exactly first, then case-insensitively,
 * with or without a "__" prefix. The static Find returns the target's own transform for an empty
 * name, and for a failed lookup unless strict is set.
 */
namespace Pritavex.Character
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.RegularExpressions;

  using UnityEngine;

  using Pritavex.Core;

  /// <summary>
  /// ロケータを探索する。
  /// </summary>
  [ExecuteAlways]
  public class LocatorFinder : MonoBehaviour
  {
    /// <summary>
    /// "手首"の"当たり判定ロケーター"のオブジェクト名。
    /// </summary>
    public const string HIT_LOCATOR_NAME = "__HIT";

    [SerializeField]
    private List<Transform> _locators;

    /// <summary>
    /// 「ロケーター名」のグループ内のロケーターを探す。
    /// </summary>
    /// <param name="order">If over than the size of group return the max.</param>
    private Transform FindGroupLocator(string name, int order)
    {
      var sortedGroup = new SortedDictionary<int, Transform>();
      // Only the "*" is removed and the "_" is kept, so "HIT_*" matches "HIT_0" and "HIT_12" but
      // not "HIT0".
      var locatorBaseName = name.Substring(0, name.Length - 1); // Remove "*".
      foreach(var l in this._locators)
      {
        if(Regex.IsMatch(l.gameObject.name, "^" + locatorBaseName + "[0-9]+$"))
        {
          try
          {
            var num = int.Parse(l.gameObject.name.Substring(locatorBaseName.Length));
            // Two names with the same number, such as "HIT_1" and "HIT_01", make Add throw an
            // ArgumentException.
            sortedGroup.Add(num, l);
          }
          catch(FormatException)
          {
          }
        }
      }

      if(sortedGroup.Count == 0)
      {
        throw new ArgumentException(string.Format("Invalid argument. Locator group name '{0}' not found.", name));
      }

      // Mathf.Repeat wraps the order into the group size; for a group of 3, order 4 gives index 1
      // and order -1 gives index 2.
      var actualOrder = (int)Mathf.Repeat(order, sortedGroup.Count);
      return sortedGroup.Values.ElementAt(actualOrder);
    }

    private Transform FindSingleLocator(string name)
    {
      var found = this._locators.Where(x => x.gameObject.name == name).FirstOrDefault();
      if(found == null)
      {
        var upperName = name.ToUpper();
        // The fallback ignores case and also accepts a "__" prefix, so "hit" finds "__HIT".
        found = this._locators.Where(x => x.gameObject.name.ToUpper() == upperName || x.gameObject.name.ToUpper() == "__" + upperName).FirstOrDefault();
      }
      if(found == null)
      {
        throw new ArgumentException(string.Format("Invalid argument. Locator name '{0}' not found.", name));
      }

      return found;
    }

    /// <summary>
    /// ロケーターを探す。
    /// </summary>
    /// <param name="name">探したいロケータの名前</param>
    /// <param name="order">ロケータがグループ名（「あたりn」など）の場合に、配列の何番目を取るか。</param>
    private Transform FindLocator(string name, int order = 0)
    {
      Transform result;
      if(name.EndsWith("_*"))
      {
        result = FindGroupLocator(name, order);
      }
      else
      {
        result = FindSingleLocator(name);
      }

      return result;
    }

    /// <summary>
    /// ロケーターを探す。
    /// </summary>
    /// <param name="target">探索の起点。</param>
    /// <param name="locatorName">ロケータ名。"_*"で終わる場合はグループとして探索する。</param>
    /// <param name="strict">ロケータ探索の結果が得られなかった場合、例外をスローするか。</param>
    /// <param name="order">グループ探索の場合に、グループ内の何番目のロケータを使うか。</param>
    public static Transform Find(GameObject target, string locatorName, bool strict = false, int order = 0)
    {
      if(string.IsNullOrEmpty(locatorName))
      {
        return target.transform;
      }

      // If the target has no LocatorFinder, the call below throws, and the catch turns that into
      // the same strict or fallback result as a name that was not found.
      var locator = target.GetComponent<LocatorFinder>();
      try
      {
        return locator.FindLocator(locatorName, order);
      }
      catch(Exception e)
      {
        if(strict)
        {
          throw e;
        }
        return target.transform;
      }
    }

    /// <summary>
    /// Always uses the non-strict lookup, so an unknown name yields the target's own position and
    /// rotation.
    /// </summary>
    public static void Find(GameObject target, string locatorName, out Vector3 position, out Quaternion rotation, int order = 0)
    {
      var t = Find(target, locatorName, false, order);
      position = t.position;
      rotation = t.rotation;
    }
  }
}
