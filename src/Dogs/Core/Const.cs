/*
 * Holds game-wide constants: a party size limit, tag, layer, scene and shader property name
 * strings, offscreen positions for UI 3D renders, and distance and timing values. It also has two
 * lookups that read tunable numbers from the system-constant master data by name. Get returns the
 * stored float as it is, and GetInt floors it to an int. Only MAX_PARTY_MEMBERS is a true const;
 * every other field is static but writable, so any code can reassign it at runtime.
 */
namespace Dogs.Core
{
    /// <summary>
    /// 定数定義
    /// </summary>
    public static class Const
    {
        // パーティ人数上限
        public const int MAX_PARTY_MEMBERS = 1;

        // SystemConstから取得して返す
        public static float Get(string name)
        {
            // Looks the entry up by name in MasterManager.SystemConsts on every call, since
            // nothing is cached here, and returns its Value without conversion.
            return MasterManager.SystemConsts.Find(name).Value;
        }

        /// <summary>
        /// Integer form of Get, reading the same master entry by the same name.
        /// </summary>
        public static int GetInt(string name)
        {
            // FloorToInt rounds toward negative infinity rather than toward zero, so a stored 2.7
            // gives 2 and a stored -0.5 gives -1.
            return UnityEngine.Mathf.FloorToInt(MasterManager.SystemConsts.Find(name).Value);
        }

        /// <summary>
        /// Unlike a const, this static string is not compiled into the code that uses it, so a
        /// runtime reassignment is visible to every reader.
        /// </summary>
        public static string TAG_DUNGEON_MANAGER = "DungeonManager";

        // 下り階段に設定するタグ
        public static string TAG_DOWN_STAIRS = "DownStairs";
        /// <summary>
        /// Tag for up stairs, the counterpart of the down-stairs tag above.
        /// </summary>
        public static string TAG_UP_STAIRS = "UpStairs";

        // マスターデータ内の最初のデータ
        public static string FIRST_CHARACTER_ID = "DC001";

        //拠点情報
        // 拠点のシーン
        public static string IRONBASE_SCENE = "IB";
        // 拠点のアドレス
        public static string IRONBASE_RELATION = "F_IB_OPEN_0010";

        // 鉄スクラップ,ハイテクスクラップの所持可能量
        public static string HOID_IRON_SCRAP = "HOID_IRON_SCRAP";
        /// <summary>
        /// The high-tech scrap capacity key that the comment above pairs with iron scrap; like that
        /// key, its value is spelled the same as its field name.
        /// </summary>
        public static string HOID_HIGHTECH_SCRAP = "HOID_HIGHTECH_SCRAP";        
        /// <summary>
        /// The NEPH keys follow the same pattern, with each value identical to its field name.
        /// </summary>
        public static string HOID_NEPH_MATERIAL = "HOID_NEPH_MATERIAL";        
        public static string HOID_NEPH_ELEMENT = "HOID_NEPH_ELEMENT";        
        public static string HOID_NEPH_NUCLEUS = "HOID_NEPH_NUCLEUS";        
        public static string HOID_NEPH_RESETER = "HOID_NEPH_RESETER";        
        
        // ディザの強度を制御するパラメータ名
        public static string DITHER_POWER_PROPERTY_NAME = "_Dither_Power";

        // 汚れの強度を制御するパラメータ名
        public static string DIRT_POWER_PROPERTY_NAME = "_Dirt_Power";
                
        // ランダムカラーの強度を制御するパラメータ名
        public static string RANDOM_COLOR_POWER_PROPERTY_NAME = "_Random_Color_Power";
        
        // 戦車用破損色
        public static string TANK_BROKEN_COLOR_PROPERTY_NAME = "_Broken_Color";

        // 破損色の強度を制御するパラメータ名
        public static string TANK_BROKEN_COLOR_POWER_PROPERTY_NAME = "_Broken_Color_Power";

        // 発光パーツ用エミッション
        public static string EMISSION_POWER_PROPERTY_NAME = "_Emission_Power";

        // 発光パーツ用ベースエミッション
        public static string EMISSION_BASE_POWER_PROPERTY_NAME = "_Emission_Base_Power";

        // Albedo用色
        public static string TANK_ALBEDO_COLOR_PROPERTY_NAME = "_Albedo_Color";

        // Albedo Dark用色
        public static string TANK_ALBEDO_COLOR_DARK_PROPERTY_NAME = "_Albedo_Color_Dark";

        // カモフラージュ色相  
        public static string TANK_CAMO_HUE_PROPERTY_NAME = "_Camo_Albedo_Hue_Control";
            
        // カモフラージュ彩度     
        public static string TANK_CAMO_SATURATION_PROPERTY_NAME = "_Camo_Albedo_Sturation_Control";

        // カモフラージュ明度     
        public static string TANK_CAMO_VALUE_DARK_PROPERTY_NAME = "_Camo_Albedo_Value_Control";

        // ジョブID
        // ドッグ
        public static string JOBID_NAME_DOG = "DOG";

        // UI_1d_render用3dObjectを表示させるためのpositon(XZは中央を避ける)
        // キャラステータス表示
        public static UnityEngine.Vector3 UI_RENDER3D_POS_STATUS = new UnityEngine.Vector3(0, -1000, 0);
        // 戦車扱い
        public static UnityEngine.Vector3 UI_RENDER3D_POS_STATUS_VEHICLE = new UnityEngine.Vector3(0, -1500, 0);
        // 搭乗
        public static UnityEngine.Vector3 UI_RENDER3D_POS_BOARDING = new UnityEngine.Vector3(0, -2000, 0);
        // アイテム詳細
        public static UnityEngine.Vector3 UI_RENDER3D_POS_LIBRARY = new UnityEngine.Vector3(0, -2500, 0);

        // レイヤー名の記録
        public static string CHARACTERS_LAYER = "Characters";

        // スロープ用コリジョン：十字キー上押してる間、Hit判定を行う位置にすごい小さくぶら下げておく物体専用コリジョン
        //    キャラ系、ギミック系だとBullet以外に接触し続けるので防いでいます
        // 地形(壁)でなく、キャラを止めたい場合はこっちでやってください → Collision_Field
        public static string HIT_COLLISION = "Hit";
        /// <summary>
        /// The field and wall collision names differ, so code that should stop characters can check
        /// Collision_Field apart from terrain walls.
        /// </summary>
        public static string FIELD_COLLISION = "Collision_Field";
        /// <summary>
        /// Collision name for terrain walls, kept separate from the character-stopping field
        /// collision above.
        /// </summary>
        public static string WALL_COLLISION = "Collision_Wall";

        // 弾のコリジョン
        public static string BULLET_COLLISION = "Collision_bullet";

        // ホイールを停止させる場合に対象とするタグ
        public static string WHEEL_STOP = "WheelStop";

        // 同時に出せる敵数
        public static int ENEMY_CAPACITY = 100;

        // カメラ用ロケータ名
        public static string CAMERA_LOCATOR_NAME = "__CAMERA";

        // 自動的にターゲットされる予告線を出す距離
        public static float AUTO_TARGET_DISTANCE = 10.0f;

        // 自分だけ敵ロックオンしちゃう距離
        public static float SELF_LOCKON_DISTANCE = 15.0f;

        // チェーン爆発の爆発間隔
        public static float CHAIN_EXPLODE_DELAY = 0.5f;
    }
}
