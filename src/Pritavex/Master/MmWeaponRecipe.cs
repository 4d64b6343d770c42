/*
 * Defines weapon recipe rows keyed by recipe id. Each row names a weapon id and holds two scrap
 * amounts as floats, two material ids A and B with integer counts, and an amount of money. All
 * values pass through the constructor unchanged and are only read afterwards.
 */
using UnityEngine;

namespace Pritavex.Master
{
  public class MmWeaponRecipe : MasterData<MmWeaponRecipe.Param>
  {

    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _recipeId;

      [SerializeField]
      string _weaponId;

      /// <summary>
      /// Scrap amounts are floats, while the material counts and money are ints.
      /// </summary>
      [SerializeField]
      float _ironScrap;

      [SerializeField]
      float _highTechScrap;

      [SerializeField]
      string _materialA;

      [SerializeField]
      int _numA;

      [SerializeField]
      string _materialB;

      [SerializeField]
      int _numB;

      [SerializeField]
      int _money;

      /// <summary>
      /// Id and RecipeId return the same field, and WeaponId is stored separately, so the key is
      /// the recipe and not the weapon.
      /// </summary>
      public string Id => _recipeId;
      public string RecipeId => _recipeId;
      public string WeaponId => _weaponId;

      public float IronScrap => _ironScrap;
      public float HighTechScrap => _highTechScrap;
      public string MaterialA => _materialA;
      public int NumA => _numA;
      public string MaterialB => _materialB;
      public int NumB => _numB;
      public int Money => _money;

      public Param(string recipeId,
                   string weaponId,
                   float ironScrap,
                   float highTechScrap,
                   string materialA,
                   int numA,
                   string materialB,
                   int numB,
                   int money)
      {
        _recipeId = recipeId;
        _weaponId = weaponId;
        _ironScrap = ironScrap;
        _highTechScrap = highTechScrap;
        _materialA = materialA;
        _numA = numA;
        _materialB = materialB;
        _numB = numB;
        _money = money;
      }
    }
  }
}
