/*
 * Answers whether a numbered add-on is owned by searching a static id buffer, and exposes a static
 * flag for whether the check has ended; Start calls CheckAoc.
 */
using System;
using UnityEngine;

using Dogs.DLC;

namespace Dogs.Core
{
	public class Aoc : Garvaren.Core.Singleton<Aoc>
	{
		public enum DlcType
		{
			Dlc01 = 0,
			Dlc02,
			Dlc03,
			Dlc04,
			Dlc05,
			Dlc06,
			Dlc07,
			Max,
		}

		static bool m_isEndCheck;			//!<チェック終了フラグ
		static int[] m_aocListupBuffer;		//!<ダウンロードリスト

		///
		/// チェック終了確認
		///
		public static bool IsEndCheck()
		{
			return m_isEndCheck;
		}

		///
		/// 指定のAOCを所持しているかどうか
		/// 
		/// param index 所持調査するAOC番号
		/// return true:保持, false:保持していない
		/// 
		/// ※引数のインデックスはこのファイルのDlcTypeとは一致しない
		///
		public static bool IsHave(int index)
		{
			bool ret = false;
			// Ids outside 1 to 7, or a null buffer, give false; e.g. IsHave(8) is false even if 8
			// is in the buffer.
			if ((index >= 1) && (index <= 7))
			{
				if (m_aocListupBuffer != null)
				{
					if (Array.IndexOf(m_aocListupBuffer, index) >= 0)
					{
						ret = true;
					}
				}
			}
			return ret;
		}

		///
		/// スタート
		///
		void Start()
		{
			CheckAoc();
		}

		///
		/// チェック
		///		
		public static void CheckAoc()
		{
		}
	}
}
