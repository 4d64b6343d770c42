/*
 * Defines trophy rows keyed by trophy id, each with a grade and an integer id exposed as IdForPs4.
 */
using UnityEngine;

namespace Pritavex.Master
{
  public class MmTrophy : MasterData<MmTrophy.Param>
  {
    public enum Grade
    {
      PLATINUM,
      GOLD,
      SILVER,
      BRONZE
    }

    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _trophyId;
      [SerializeField]
      Grade _grade;
      [SerializeField]
      int _idForPs4;

      public string Id => _trophyId;
      public string TrophyId => _trophyId;
      public Grade Grade => _grade;
      public int IdForPs4 => _idForPs4;

      public Param(string tropyId, string grade, int idForPs4)
      {
        _trophyId = tropyId;
        // The grade's first character is parsed as a digit: "0" is PLATINUM, "1" GOLD, "2" SILVER
        // and "3" BRONZE; an empty value throws.
        _grade = (Grade)int.Parse(grade.Substring(0, 1));
        _idForPs4 = idForPs4;
      }
    }

  }
}
