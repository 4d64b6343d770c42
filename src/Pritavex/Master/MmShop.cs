/*
 * Defines shop table rows keyed by shop id. Each row lists ShopItem entries that carry an item id,
 * a rarity and a flag, all fixed after construction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{
  public class MmShop : MasterData<MmShop.Param>
  {
    [System.Serializable]
    public class ShopItem
    {
      [SerializeField]
      protected string _itemId;

      [SerializeField]
      protected int _rarity;

      [SerializeField]
      protected string _flag;

      public string ItemId => _itemId;
      public int Rarity => _rarity;

      public string Flag => _flag;

      public ShopItem(string itemId, int rarity, string flag)
      {
        _itemId = itemId;
        // Rarity is stored one lower than the value passed in, so 1 becomes 0 and 3 becomes 2;
        // Rarity returns the shifted value.
        _rarity = rarity - 1;
        _flag = flag;
      }
    }

    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _shopId;

      [SerializeField]
      List<ShopItem> _shopItems;

      public string Id => _shopId;
      public string ShopId => _shopId;
      public IReadOnlyList<ShopItem> ShopItems => _shopItems;

      public Param(string shopId, List<ShopItem> shopItems)
      {
        _shopId = shopId;
        _shopItems = shopItems;
      }
    }
  }
}
