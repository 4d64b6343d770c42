/*
 * Defines named constants: each row pairs a name, which serves as its Id, with one float value.
 */
using UnityEngine;

namespace Pritavex.Master
{
  public class PrineRaConst : MasterData<PrineRaConst.Param>
  {
    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _name;

      [SerializeField]
      float _value;

      public string Id => _name;
      public string Name => _name;
      public float Value => _value;

      public Param(string name, float value)
      {
        _name = name;
        _value = value;
      }
    }
  }
}
