/*
 * Declares an empty menu base that adds nothing to MenuSequenceBase.
 */
using Garvaren.Core;

using UnityEngine;
using UnityEngine.UI;

using Garvaren.Sound;
using Dogs.Core;
using Dogs.Master;

namespace Garvaren.UI
{
    public class ItemManagerMenuBase : MenuSequenceBase
    {
    }
}
