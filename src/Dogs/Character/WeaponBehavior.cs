using UnityEngine;
using Dogs.Item;

namespace Dogs.Character
{
    /// <summary>
    /// 엔티티에 붙어서 무기 외형을 초기화/구성하는 베이스 클래스
    /// </summary>
    public class WeaponBehavior : MonoBehaviour
    {
        /// <summary>
        /// All attack clips, such as swings, shots and thrusts, are started by this one trigger
        /// name.
        /// </summary>
        private const string ANIMATION_TRIGGER_NAME = "Play"; // 플레이 애니메이션 트리거 (Swing, Shot, Thrust 등이 공통된 Trigger 이름을 사용해야 함

        [SerializeField]
        private Animator m_animator = null;
        public Animator Animator { get { return m_animator; } }

        /// <summary>
        /// 엔티티 지정
        /// </summary>
        public void SetEntity( ItemEntity entity )
        {

        }

        /// <summary>
        /// 무기 애니메이션 재생 (Tirgger가 Play인 Mecanim기반)
        /// </summary>
        public void PlayAnimation()
        {
            // A weapon with no animator assigned plays nothing and raises no error.
            if (m_animator != null)
            {
                // A trigger stays set until a transition uses it.
                m_animator.SetTrigger( ANIMATION_TRIGGER_NAME );
            }
        }

    }
}
