/*
 * Each Function1 press deactivates the first active logo in _logos and activates the next one,
 * wrapping to index 0. For three logos, an active index 2 passes to (2 + 1) % 3 = 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dogs.UI
{
    public class TitleLogoSwap : MonoBehaviour
    {
        [SerializeField, Header("Logoのゲームオブジェクトを全て登録")]
        private List<GameObject> _logos;

        void Update()
        {
            if (Input.GetButtonDown("Function1"))
            {
                //Logoリストを順番に切り替えてく。
                for (var i = 0; i < _logos.Count; ++i)
                {
                    if (_logos[i].activeSelf)
                    {
                        _logos[i].SetActive(false);
                        _logos[(i + 1) % _logos.Count].SetActive(true);
                        break;
                    }
                }
            }
        }
    }
}
