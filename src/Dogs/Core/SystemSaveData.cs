/*
 * Holds the player's system settings (brightness, three volumes, language, message speed and
 * maximum difficulty) as Unity-serialized fields with read-only properties and explicit setters.
 * Comp tests every field for equality, and Clone makes a field-by-field copy.
 */
using System;

namespace Dogs.Core{

    [Serializable]
    public class SystemSaveData
    {

        [UnityEngine.SerializeField] private int m_brightness = 0;
        [UnityEngine.SerializeField] private float m_bgmVolume = 100f;
        [UnityEngine.SerializeField] private float m_seVolume = 100f;
        [UnityEngine.SerializeField] private float m_voiceVolume = 100f;
        [UnityEngine.SerializeField] private Garvaren.Master.Language m_language = Garvaren.Master.Language.JPN;
        [UnityEngine.SerializeField] private int m_messageSpeed = 1;
        [UnityEngine.SerializeField] private GameSaveData.Difficulty m_maxDifficulty = GameSaveData.Difficulty.NORMAL;

        public SystemSaveData(){}

        /// <summary>
        /// Floats are compared exactly, so any difference in a volume, however small, makes the
        /// result false.
        /// </summary>
        public bool Comp(SystemSaveData target)
        {
            if (m_brightness != target.m_brightness) return false;
            if (m_bgmVolume != target.m_bgmVolume) return false;
            if (m_seVolume != target.m_seVolume) return false;
            if (m_voiceVolume != target.m_voiceVolume) return false;
            if (m_language != target.m_language) return false;
            if (m_messageSpeed != target.m_messageSpeed) return false;
            if (m_maxDifficulty != target.m_maxDifficulty) return false;
            return true;
        }

        /// <summary>
        /// MemberwiseClone is shallow, but every field is a number or an enum, so the copy shares
        /// no state with this instance.
        /// </summary>
        public SystemSaveData Clone()
        {
            return (SystemSaveData)this.MemberwiseClone();
        }

        public int Brightness => m_brightness;
        public float BgmVolume => m_bgmVolume;
        public float SeVolume => m_seVolume;
        public float VoiceVolume => m_voiceVolume;
        public Garvaren.Master.Language Language => m_language;
        public int MessageSpeed => m_messageSpeed;
        public GameSaveData.Difficulty MaxDifficulty => m_maxDifficulty;

        public void SetBrightness(int brightness) { m_brightness = brightness; }
        public void SetBgmVolume(float bgmVolume) { m_bgmVolume = bgmVolume; }
        public void SetSeVolume(float seVolume) { m_seVolume = seVolume; }
        public void SetVoiceVolume(float voiceVolume) { m_voiceVolume = voiceVolume; }
        public void SetLanguage(Garvaren.Master.Language language) { m_language = language; }
        public void SetMessageSpeed(int messageSpeed) { m_messageSpeed = messageSpeed; }
        public void SetMaxDifficulty(GameSaveData.Difficulty maxDifficulty) { m_maxDifficulty = maxDifficulty; }

        /// <summary>
        /// Conditional drops calls to this method outside editor builds; in the editor it looks two
        /// frames up the stack and throws unless that method belongs to SystemConfig.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void CheckFrom(){
            // Frame 0 is this method and frame 1 its caller, so frame 2 is whoever called that
            // caller.
            var frame = new System.Diagnostics.StackFrame(2);
            if( frame.GetMethod().ReflectedType != typeof(SystemConfig) ){
                throw new System.InvalidProgramException( "forbidden access." );
            }
        }

    }

}
