/*
 * Scrolls textures: each frame it adds uvAnimationRate times the frame time to one running offset
 * and writes that offset to every listed material slot and texture property, e.g. a rate of (1, 0)
 * gives an offset of (0.5, 0) after half a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Pritavex.Core.TimeManager;

namespace Pritavex.Effect
{
    public class FX_UvScroll : MonoBehaviour
    {
        #region Private members
        [SerializeField] private Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
        private Vector2 uvOffset = Vector2.zero;
        [SerializeField] private List<TextureInfo> textureInfos;
        [Serializable]
        private struct TextureInfo
        {
            [SerializeField] private int materialIndex;
            [SerializeField] private string textureName;
            public int MaterialIndex => materialIndex;
            public string TextureName => textureName;
        }

        private Renderer renderer;

        void Start()
        {
            renderer = GetComponent<Renderer>();
        }
        void Update()
        {
            if (renderer)
            {
                uvOffset += uvAnimationRate * SystemTime.DeltaTime;
                for (int n = 0; n < textureInfos.Count; ++n)
                {
                    var info = textureInfos[n];
                    // Renderer.materials gives this renderer its own material copies, so the
                    // shared material assets are left unchanged.
                    renderer.materials[info.MaterialIndex].SetTextureOffset(info.TextureName, uvOffset);
                }
            }
        }

        #endregion
    }
}
