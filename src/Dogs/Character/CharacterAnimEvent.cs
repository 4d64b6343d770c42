using UnityEngine;

namespace Dogs.Character
{
	/// <summary>
	/// アニメーターの再生イベントから呼ばれる機能です.
	/// </summary>
	public class CharacterAnimEvent : MonoBehaviour {
	    
		/// <summary>
		/// チャージ状態のエフェクトを発動する.
		/// </summary>
		public void FX_Charge() {
			
		}

		/// <summary>
		/// 発砲エフェクトを発動する.
		/// </summary>
		public void FX_Muzzle() {
			
		}

		/// <summary>
		/// 弾発射エフェクトを発動する.
		/// </summary>
		public void FX_Bullet() {
			
		}

		/// <summary>
		/// キャラクターの状態を表すビジュアルエフェクトを発動する
		/// </summary>
		public void FX_VisualEffect(int param) {

		}

        /// <summary>
        /// Called from animation events; all handlers here do nothing at present but must stay so
        /// the clips can still find them.
        /// </summary>
        public void PostWwiseEvent()
        {
            
        }
	}

}
