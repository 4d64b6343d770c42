/*
 * Defines world map rows, each with a jump handler id, a map id, a release flag, a 2D symbol
 * position and a jump point. Id returns the jump handler id, so rows are keyed by it.
 */
using UnityEngine;

namespace Pritavex.Master
{
  public class MmWorldMap : MasterData<MmWorldMap.Param>
  {
    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _mapJumpHandlerId;

      [SerializeField]
      string _mapId;

      [SerializeField]
      string _releaseFlag;

      [SerializeField]
      Vector2 _symbolPosition;

      [SerializeField]
      string _jumpPoint;

      public string MapJumpHandlerId => _mapJumpHandlerId;
      public string MapId => _mapId;
      public string ReleaseFlag => _releaseFlag;
      public Vector2 SymbolPosition => _symbolPosition;

      public string JumpPoint => _jumpPoint;

      // NOTE 後方互換性のため残してあります。MapJumpHandlerIdを使用してください。
      public string Id => _mapJumpHandlerId;

      public Param(string mapJumpHandlerId, string mapId, string releaseFlag, float symbolPositionX, float symbolPositionY, string jumpPoint)
      {
        _mapJumpHandlerId = mapJumpHandlerId;
        _mapId = mapId;
        _releaseFlag = releaseFlag;
        // Vector2 is a struct that starts at zero, so setting x and y one at a time fills it
        // completely from the two floats.
        _symbolPosition.x = symbolPositionX;
        _symbolPosition.y = symbolPositionY;
        _jumpPoint = jumpPoint;
      }
    }
  }
}
