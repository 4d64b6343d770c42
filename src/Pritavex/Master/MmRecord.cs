/*
 * Defines record table rows keyed by item id. Each row has a flag id, a default-open switch, names
 * of music to play and to stop, and a message id. Rows are plain data filled by the constructor or
 * by serialization and are exposed read-only.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
  public class MmRecord : MasterData<MmRecord.Param>
  {
    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _itemId;

      [SerializeField]
      string _flagId;

      [SerializeField]
      bool _defaultOpen;

      [SerializeField]
      string _playBGM;

      [SerializeField]
      string _stopBGM;

      [SerializeField]
      string _msgId;

      /// <summary>
      /// Id and ItemId return the same field.
      /// </summary>
      public string Id => _itemId;
      public string ItemId => _itemId;
      public string FlagId => _flagId;
      public bool DefaultOpen => _defaultOpen;
      public string PlayBGM => _playBGM;
      public string StopBGM => _stopBGM;
      public string MsgId => _msgId;

      public Param(string itemId, string flagId, bool defaultOpen, string playBGM, string stopBGM, string msgId)
      {
        _itemId = itemId;
        _flagId = flagId;
        _defaultOpen = defaultOpen;
        _playBGM = playBGM;
        _stopBGM = stopBGM;
        _msgId = msgId;
      }
    }
  }
}
