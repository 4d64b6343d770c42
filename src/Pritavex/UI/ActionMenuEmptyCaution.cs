/*
 * Shows the empty-list warning text that ActionMenuBase pushes in during Initialize.
 */
using TMPro;
using UnityEngine;

namespace Pritavex.UI { 
//警告表示コンポーネント
public class ActionMenuEmptyCaution : MonoBehaviour
{
    [SerializeField, Header("文字列コンポーネント")]
    private TextMeshProUGUI _messageComponent;


    public void SetMessage(string setText)
    {
        _messageComponent.text = setText;
    }
}


}
