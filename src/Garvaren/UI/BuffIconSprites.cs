using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// Asset holding the sprites for status effects; each property returns the sprite assigned in
    /// the inspector, or null if none was assigned.
    /// </summary>
    [CreateAssetMenu(menuName = "UI/BuffIconSprites")]
    public class BuffIconSprites : ScriptableObject
    {
        /// <summary>
        /// 速度上昇
        /// </summary>
        [SerializeField]
        Sprite _speedUp;

        /// <summary>
        /// 速度低下
        /// </summary>
        [SerializeField]
        Sprite _slow;

        /// <summary>
        /// 攻撃力上昇
        /// </summary>
        [SerializeField]
        Sprite _increaseDamage;

        /// <summary>
        /// 攻撃力低下
        /// </summary>
        [SerializeField]
        Sprite _reduceDamage;

        /// <summary>
        /// 火傷
        /// </summary>
        [SerializeField]
        Sprite _dotFire;

        /// <summary>
        /// 凍結ダメージ
        /// </summary>
        [SerializeField]
        Sprite _dotCold;

        /// <summary>
        /// 毒
        /// </summary>
        [SerializeField]
        Sprite _dotPoison;

        /// <summary>
        /// 感電
        /// </summary>
        [SerializeField]
        Sprite _dotLightning;

        /// <summary>
        /// 行動停止
        /// </summary>
        [SerializeField]
        Sprite _freeze;

        /// <summary>
        /// 速度上昇
        /// </summary>
        public Sprite SpeedUp
        {
            get
            {
                return _speedUp;
            }
        }

        /// <summary>
        /// 速度低下
        /// </summary>
        public Sprite Slow
        {
            get
            {
                return _slow;
            }
        }

        /// <summary>
        /// 攻撃力上昇
        /// </summary>
        public Sprite IncreaseDamage
        {
            get
            {
                return _increaseDamage;
            }
        }

        /// <summary>
        /// 攻撃力低下
        /// </summary>
        public Sprite ReduceDamage
        {
            get
            {
                return _reduceDamage;
            }
        }

        /// <summary>
        /// 火傷
        /// </summary>
        public Sprite DotFire
        {
            get
            {
                return _dotFire;
            }
        }

        /// <summary>
        /// 凍結ダメージ
        /// </summary>
        public Sprite DotCold
        {
            get
            {
                return _dotCold;
            }
        }

        /// <summary>
        /// 毒
        /// </summary>
        public Sprite DotPoison
        {
            get
            {
                return _dotPoison;
            }
        }

        /// <summary>
        /// 感電
        /// </summary>
        public Sprite DotLight
        {
            get
            {
                return _dotLightning;
            }
        }

        /// <summary>
        /// 行動停止
        /// </summary>
        public Sprite Freeze
        {
            get
            {
                return _freeze;
            }
        }
    }
}
