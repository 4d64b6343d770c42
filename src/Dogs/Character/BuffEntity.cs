/*
 * Holds one active buff: the master id it refers to, its remaining effect time and an internal
 * value, with the buff's master parameters taken from Core.MasterManager.Buffs.
 */
using UnityEngine;

namespace Dogs.Character
{
	/// <summary>
	/// バフのデータを管理するデータベースです.
	/// </summary>
	[System.Serializable]
	public class BuffEntity {
		[SerializeField] private string m_buffId = null;
		/// <summary>バフのマスター参照</summary>
		public string	BuffId								{ get{ return this.m_buffId; } }
		/// <summary>効果時間</summary>
		public float	TimeRemaining						{ get; set; }
		/// <summary>内部効果値</summary>
		public float	Value								{ get; set; }
		/// <summary>
		/// Not serialized, so it is null after deserialization and is filled on the first MmBuff
		/// read; the public constructor fills it at once and starts TimeRemaining at the master's
		/// Time.
		/// </summary>
		private Master.MmBuff.Param	m_mmBuff = null;

		/// <summary>
		/// サーバから渡されるデータを指定しなかった場合は使えません.
		/// </summary>
		protected BuffEntity() { }

		/// <summary>
		/// マスターを取得します.
		/// </summary>
		public Master.MmBuff.Param		MmBuff {
			get {
				if( m_mmBuff == null ){
					m_mmBuff = Core.MasterManager.Buffs.Find( m_buffId );
				}
				return m_mmBuff;
			}
		}

		/// <summary>
		/// ゲーム中に発生したバフを設定します.
		/// </summary>
		/// <param name="buffId">バフの種類</param>
		public BuffEntity(string buffId){
			m_buffId = buffId;
			m_mmBuff = Core.MasterManager.Buffs.Find( buffId );

			this.TimeRemaining = m_mmBuff.Time;
		}
	}



}
