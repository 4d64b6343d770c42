/*
 * Asset that holds the main TextMeshPro font asset and a list of font materials, both assigned in
 * the inspector.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[CreateAssetMenu(menuName = "UI/FontTable")]
public class FontTable : ScriptableObject
{
    //フォントアセット
    [SerializeField, Header("フォントアセット")]
    public TMP_FontAsset _mainFontAsset;

    //フォントマテリアル
    [SerializeField, Header("フォントマテリアル")]
    public List<Material> _listMaterials = new List<Material>();
    
}
