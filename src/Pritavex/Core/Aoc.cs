/*
 * Reports whether a numbered Dlc item is held by searching a static number buffer; the singleton's
 * Start runs CheckAoc once, and IsEndCheck returns the static end flag.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Core
{
    public class Aoc : Singleton<Aoc>
    {
        public enum DlcType
        {
            Dlc01,
            Dlc02,
            Dlc03,
            Dlc04,
            Dlc05,
            Dlc06,			//ぶ～んR-32 BH
            Dlc07,			//ぶ～んR-32
            Max
        }

        private static bool m_isEndCheck = false;
        private static int[] m_aocListupBuffer = null;

        public static bool IsEndCheck() { return m_isEndCheck; }
        /// <summary>
        /// Accepts 1 through (int)DlcType.Max, which is 7; e.g. index 3 is true only when the
        /// buffer holds 3, and a null buffer gives false.
        /// </summary>
        public static bool IsHave(int index)
        {
            bool has_dlc = false;
            if (index >= 1 && index <= (int)DlcType.Max)
            {
                if (m_aocListupBuffer != null && 0 <= System.Array.IndexOf(m_aocListupBuffer, index))
                {
                    has_dlc = true;
                }
            }
            return has_dlc;
        }

        private void Start()
        {
            CheckAoc();
        }

        private void Update()
        {
        }
        public static void CheckAoc()
        {
        }
    }
}
