/*
 * Scrolls named textures on chosen materials of this object's Renderer by accumulating a UV offset
 * each frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.Effect{
    public class FX_UvScroll :MonoBehaviour {

        [System.Serializable] // エディタからアサインするならserializableの記述が必要
        struct TextureInfo {
            [SerializeField] int materialIndex;     // マテリアル配列番号
            [SerializeField] string textureName;    // スクロールするテクスチャ名

            public int MaterialIndex {
                get {return materialIndex;}
            }

            public string TextureName {
                get {return textureName;}
            }   
        }

        [SerializeField] Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );           // スクロール速度
        [SerializeField] List<TextureInfo> textureInfos;           // スクロールするテクスチャの情報たち

        /// <summary>
        /// Accumulated and never reset: at the default rate (1, 0), two seconds of system time give
        /// an offset of (2, 0).
        /// </summary>
        Vector2 uvOffset = Vector2.zero;    // UVをスクロールしていった結果入る値
        Renderer renderer;                  // Rendererのキャッシュ用

        void Start(){
            renderer = GetComponent<Renderer>();    // Rendererのキャッシュ
        }

        void Update()
        {
            // Without a Renderer nothing scrolls and the offset does not grow.
            if(renderer){   // Rendererのnullチェック

                // UVのオフセット値をフレーム秒に足す
                uvOffset += uvAnimationRate * Garvaren.Core.TimeManager.SystemTime.DeltaTime;

                // 指定したマテリアルのテクスチャをずらす
                for(int i = 0; i < textureInfos.Count; ++i)
                {
                    TextureInfo texInfo = textureInfos[i];
                    // Every listed entry gets the same offset; MaterialIndex has to be within the
                    // renderer's materials array.
                    renderer.materials[texInfo.MaterialIndex].SetTextureOffset(texInfo.TextureName, uvOffset);
                }
            }
        }
    }
}
