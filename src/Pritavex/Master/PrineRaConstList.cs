/*
 * Defines named float lists: each row keeps a name as its Id and an array of floats parsed from
 * one comma-separated string.
 */
using UnityEngine;

namespace Pritavex.Master
{
  public class PrineRaConstList : MasterData<PrineRaConstList.Param>
  {
    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _name;

      [SerializeField]
      float[] _value;

      public string Id => _name;
      public string Name => _name;
      public float[] Value => _value;

      public Param(string name, int value_check, string value)
      {
        _name = name;
        // For example, "0.5,2,10" gives [0.5, 2, 10]. Each piece goes through float.Parse, so an
        // empty piece or an empty string throws.
        var splits = value.Split(',');
        _value = new float[splits.Length];
        for (var i = 0; i < splits.Length; ++i)
        {
          _value[i] = float.Parse(splits[i]);
        }
      }
    }
  }
}
