/*
 * Defines travel point rows keyed by id. Each row has a name per language, a sort number, a scene
 * name, a map point name, a flag name, a vehicle scene and three VehiclePlace entries. A
 * VehiclePlace is a position given as three floats plus a rotation about Y. The constructor takes
 * the three places as twelve flat floats and packs them in order.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
  public class MmTravelPoint : MasterData<MmTravelPoint.Param>
  {
    [System.Serializable]
    public class VehiclePlace 
    {
      [SerializeField]
      float _posX;

      [SerializeField]
      float _posY;

      [SerializeField]
      float _posZ;

      [SerializeField]
      float _rotY;

      public float PosX => _posX;
      public float PosY => _posY;
      public float PosZ => _posZ;
      public float RotY => _rotY;

      public VehiclePlace(float posX, float posY, float posZ, float rotY)
      {
        _posX = posX;
        _posY = posY;
        _posZ = posZ;
        _rotY = rotY;
      }
    }
    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _travelPointId;

      [SerializeField]
      string[] _publicNames;

      [SerializeField]
      int _sortNum;

      [SerializeField]
      string _sceneName;

      [SerializeField]
      string _mapPointName;

      [SerializeField]
      string _flagName;

      [SerializeField]
      string _vehicleScene;

      [SerializeField]
      VehiclePlace[] _vehiclePlaces;

      public string Id           => _travelPointId;
          public string TravelPointId => _travelPointId;
      /// <summary>
      /// The current language, cast to int, indexes _publicNames, which needs an entry at that
      /// index.
      /// </summary>
      public string PublicName   => _publicNames[(int)Singleton<GameManager>.Instance.Language];
      public int SortNum         => _sortNum;
      public string SceneName    => _sceneName;
      public string MapPointName => _mapPointName;
      public string FlagName     => _flagName;
      public string VehicleScene => _vehicleScene;
      /// <summary>
      /// The array is exposed as IReadOnlyList, so callers read places by index and the interface
      /// offers no setter.
      /// </summary>
      public System.Collections.Generic.IReadOnlyList<VehiclePlace> VehiclePlaces => _vehiclePlaces;
      public Param(
        string travelPointId,
        string[] publicNames,
        int sortNum,
        string sceneName,
        string mapPointName,
        string flagName,
        string vehicleScene,
        float posX0, float posY0, float posZ0, float rotY0,
        float posX1, float posY1, float posZ1, float rotY1,
        float posX2, float posY2, float posZ2, float rotY2)
      {
        _travelPointId = travelPointId;
        _publicNames    = publicNames;
        _sortNum        = sortNum;
        _sceneName      = sceneName;
        _mapPointName   = mapPointName;
        _flagName       = flagName;
        _vehicleScene   = vehicleScene;
        // The array always holds exactly three places: posX0 to rotY0 go to index 0, the values
        // ending in 1 to index 1, and those ending in 2 to index 2.
        _vehiclePlaces  = new VehiclePlace[3];
        _vehiclePlaces[0] = new VehiclePlace(posX0, posY0, posZ0, rotY0);
        _vehiclePlaces[1]  = new VehiclePlace(posX1, posY1, posZ1, rotY1);
        _vehiclePlaces[2] = new VehiclePlace(posX2, posY2, posZ2, rotY2);
      }
    }
  }
}
