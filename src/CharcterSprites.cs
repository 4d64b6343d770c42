/*
 * Holds sprite lists for each breed and returns a character's sprite. It can take a pc ID, where
 * UiUtils finds the breed and the master character record supplies the color index, or a breed and
 * color index given directly. The ID overload reads master data only when the breed is known.
 */
using UnityEngine;
using Dogs.Master;
using System.Collections.Generic;
using Garvaren.Core;
using Garvaren.UI;

[CreateAssetMenu(menuName = "UI/CharcterSprites")]
public class CharcterSprites : ScriptableObject
{
    /// <summary>
    /// Each breed list is indexed by color index, so its length must cover every color index used
    /// for that breed.
    /// </summary>
    [SerializeField]
    private List<Sprite> _shibaSprite = new List<Sprite>();

    [SerializeField]
    private List<Sprite> _dorbermanSprite = new List<Sprite>();

    [SerializeField]
    private List<Sprite> _bulldogSprite = new List<Sprite>();

    [SerializeField]
    private List<Sprite> _labradorSprite = new List<Sprite>();

    [SerializeField]
    private List<Sprite> _chihuahuaSprite = new List<Sprite>();

    //キャラクターアイコンのディクショナリー保存ファイル
    private static Dictionary<string, Sprite> _characterIconDictionary;


    //キャラクターのスプライトを見つける
    public Sprite GetCharacterSprite(string pcId)
    {
        //犬種判別
        DogType dogType = UiUtils.PcIdToDogType(pcId);
        //スプライト取得
        if (dogType != DogType.NONE)
        {
            // For a recognised breed, the color index comes from the master character record found
            // for this ID.
            var data = Dogs.Core.MasterManager.Characters.Find(pcId);
            return GetCharacterSprite(dogType, data.ColorIndex);
        }
        // Reached only for NONE, which falls to the default case and returns null.
        return GetCharacterSprite(dogType);
    }

    //キャラクターのスプライトを見つける
    public Sprite GetCharacterSprite(DogType dogType, int colorIndex = 0)
    {

        switch (dogType)
        {
            case DogType.SHIBA:
                // A colorIndex outside the list's range makes the List indexer throw
                // ArgumentOutOfRangeException.
                return _shibaSprite[colorIndex];
            case DogType.DOBERMAN:
                return _dorbermanSprite[colorIndex];
            case DogType.BULLDOG:
                return _bulldogSprite[colorIndex];
            case DogType.LABRADOR:
                return _labradorSprite[colorIndex];
            case DogType.CHIHUAHUA:
                return _chihuahuaSprite[colorIndex];
            default:
                return null;
        }
    }


}
