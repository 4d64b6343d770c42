/*
 * Asset that holds an icon sprite list filled in the inspector. GetIcon returns an icon by
 * position and throws for an index outside the list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "UI/MenuListTheme")]
public class MenuListTheme : ScriptableObject
{

    public Sprite GetIcon(int index)
    {
        return _listIcon[index];
    }

    /// <summary>
    /// アイコンリスト
    /// </summary>
    [SerializeField, Header("アイコンリスト")]
    private List<Sprite> _listIcon = new List<Sprite>();

}
