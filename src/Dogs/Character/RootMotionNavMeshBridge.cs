/*
 * Moves the character by the animator's root motion while keeping it on the NavMesh. The agent
 * neither moves nor rotates the transform itself. Each OnAnimatorMove passes the scaled
 * root-motion delta to agent.Move, then copies the agent's constrained position and the root's yaw
 * back onto the transform.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Dogs.Character
{
    /// <summary>
    /// ルートモーションとNavMeshAgentの橋渡しをするスクリプト
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(NavMeshAgent))]
    public class RootMotionNavMeshBridge : MonoBehaviour
    {
        [SerializeField]
        private float _movementScale = 1f;
        [SerializeField, Range(0f, 1f)]
        private float _agentPriority = 0.5f;
        private Animator _animator;
        private NavMeshAgent _agent;
        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _agent = GetComponent<NavMeshAgent>();

            // With applyRootMotion off, the Animator does not move the transform on its own, and
            // OnAnimatorMove places it instead.
            _animator.applyRootMotion = false;
            _agent.updatePosition = false;
            _agent.updateRotation = false;
        }
        private void OnAnimatorMove()
        {
            // AnimatorのRootMotionによる移動量を取得
            Vector3 dist = (_animator.rootPosition - _agent.transform.position) * _movementScale;

            // Root Motion の移動量分を NavMeshAgent に移動させる
            _agent.Move(dist);
            // Velocity is zeroed so the agent adds no steering of its own on top of the root
            // motion.
            _agent.velocity = Vector3.zero;

            // 視点がぶれないように角度をキャンセルする
            _animator.transform.localPosition = Vector3.zero;
            _animator.transform.localRotation = Quaternion.identity;

            transform.position = _agent.nextPosition;
            // Only yaw is kept, so tilt in the animation never pitches or rolls the character.
            transform.rotation = Quaternion.Euler(0, _animator.rootRotation.eulerAngles.y, 0);
        }

        public void SetScale(float scale)
        {
            _movementScale = scale;
        }
    }
}
