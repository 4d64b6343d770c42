/*
 * A static front for the system settings. It keeps one SystemSaveData as the live copy plus a
 * cloned snapshot, and sends every read to the live copy. Each setter logs the old and new value
 * and writes it. Volume setters also push the change to SoundManager, and language changes go to
 * LocalizableString and MenuManager when those exist. Initialize must run before any property or
 * setter. IsSystemSaveDataChange compares the live copy with the snapshot, and
 * ReleaseHigherDifficulty raises the difficulty cap.
 */
using Garvaren.Core;
using Garvaren.Debugging;
using Garvaren.UI;


namespace Dogs.Core
{
    public static class SystemConfig
    {
        /// <summary>
        /// Null until Initialize runs. Every property and setter reads it without a null check.
        /// </summary>
        private static SystemSaveData s_instance = null;
        /// <summary>
        /// Snapshot taken with Clone during Initialize and on each reset in IsSystemSaveDataChange.
        /// Changes are measured against it.
        /// </summary>
        private static SystemSaveData s_backup = null;

        public static int Brightness { get { return s_instance.Brightness; } }
        public static float BgmVolume { get { return s_instance.BgmVolume; } }
        public static float SeVolume { get { return s_instance.SeVolume; } }
        public static float VoiceVolume { get { return s_instance.VoiceVolume; } }
        public static Garvaren.Master.Language Language { get { return s_instance.Language; } }
        public static int MessageSpeed { get { return s_instance.MessageSpeed; } }
        public static GameSaveData.Difficulty MaxDifficulty { get { return s_instance.MaxDifficulty; } }

        
        public static void SetBrightness(int brightness)
        {
            Logger.Important("update Brightness {0} to {1}", s_instance.Brightness, brightness);
            s_instance.SetBrightness(brightness);
        }

        public static void SetBgmVolume(float bgmVolume)
        {
            Logger.Important("update BgmVolume {0:0.000} -> {1:0.000}", s_instance.BgmVolume, bgmVolume);
            s_instance.SetBgmVolume(bgmVolume);
            if (SoundManager.Instance != null)
            {
                // The value is read back through the getter after it is stored, then divided by
                // 100 for SoundManager; for example, 80 becomes 0.8. The value applied is
                // therefore whatever SystemSaveData kept.
                SoundManager.Instance.SetBgmVolume(BgmVolume / 100);
            }
        }

        public static void SetSeVolume(float seVolume)
        {
            Logger.Important("update SeVolume {0:0.000} -> {1:0.000}", s_instance.SeVolume, seVolume);
            s_instance.SetSeVolume(seVolume);
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.SetSeVolume(SeVolume / 100);
            }
        }

        public static void SetVoiceVolume(float voiceVolume)
        {
            Logger.Important("update VoiceVolume {0:0.000} -> {1:0.000}", s_instance.VoiceVolume, voiceVolume);
            s_instance.SetVoiceVolume(voiceVolume);
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.SetVoiceVolume(VoiceVolume / 100);
            }
        }

        public static void SetLanguage(Garvaren.Master.Language language)
        {
            Logger.Important("update Language {0} -> {1}", s_instance.Language, language);
            s_instance.SetLanguage(language);
            LocalizableString.SetLanguage(language);
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.ChangeLanguage(language);
            }
        }

        public static void SetMessageSpeed(int messageSpeed)
        {
            Logger.Important("update MessageSpeed {0} -> {1}", s_instance.MessageSpeed, messageSpeed);
            s_instance.SetMessageSpeed(messageSpeed);
        }

        public static void SetMaxDifficulty(GameSaveData.Difficulty maxDifficulty)
        {
            Logger.Important("update MaxDifficulty {0} -> {1}", s_instance.MaxDifficulty, maxDifficulty);
            s_instance.SetMaxDifficulty(maxDifficulty);
        }

        /// <summary>
        /// Runs once. If a live copy already exists, the call returns after its first log and
        /// ignores the argument. Otherwise it adopts the given data or creates new data, takes the
        /// snapshot, and applies volumes and language to the managers that are present.
        /// </summary>
        public static void Initialize(SystemSaveData instance = null)
        {
            Logger.Important("#####Initialize SystemSaveData");
            if (s_instance != null)
            {
                return;
            }

            if (instance == null)
            {
                Logger.Important( "created new SystemSaveData.");
                s_instance = new SystemSaveData();
            }
            else
            {
                //読込
                Logger.Important( "loaded existing SystemSaveData.");
                s_instance = instance;
            }

            s_backup = s_instance.Clone();
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.SetBgmVolume(BgmVolume / 100);
                SoundManager.Instance.SetSeVolume(SeVolume / 100);
                SoundManager.Instance.SetVoiceVolume(VoiceVolume / 100);
            }
            LocalizableString.SetLanguage(Language);
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.ChangeLanguage(Language);
            }
            Logger.Important("#####Succeed to initialize SystemSaveData");
        }

        /// <summary>
        /// SystemSaveDataの変更有無確認
        /// </summary>
        /// <param name="reset">初期化:true</param>
        /// <returns>変更有:true</returns>
        public static bool IsSystemSaveDataChange(bool reset = false)
        {
            // A false result from Comp counts as a difference. The result is computed before the
            // reset, so calling with reset true still reports the pending change and then makes
            // the current values the new snapshot.
            bool result = false;
            result = !s_instance.Comp(s_backup);

            if (reset)
            {
                s_backup = s_instance.Clone();
            }

            return result;
        }

        public static void ReleaseHigherDifficulty()
        {
            // Raises the cap by one step only when the current difficulty is below HellBlazing and
            // the cap has not passed it. For example, current 2 with cap 2 sets the cap to 3,
            // while cap 3 stays as it is. The change goes through SetMaxDifficulty, so it is
            // logged.
            if ((int)GameManager.Difficulty < (int)GameSaveData.Difficulty.HellBlazing &&
                 (int)s_instance.MaxDifficulty <= (int)GameManager.Difficulty)
            {
                SetMaxDifficulty(GameManager.Difficulty + 1);
            }
        }
    }
}
