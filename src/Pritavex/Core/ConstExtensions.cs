/*
 * Reads named numeric settings from the MasterManager singleton's SystemConsts and
 * SystemConstsList tables, and holds fixed keys: IDs, a scene and relation code, shader property
 * names, collider names and off-screen render positions. Get returns the stored float as is,
 * GetInt floors it, and ConstList.Get returns a whole float array for one name. What a lookup does
 * with an unknown name depends on Find, not on this class. The string and Vector3 fields are
 * static but neither const nor readonly, so an assignment anywhere in the program changes them for
 * every later reader.
 */
using UnityEngine;

namespace Pritavex.Core {
    public static class Const {
        public static float Get(string name) {
            return Singleton<MasterManager>.Instance.SystemConsts.Find(name).Value;
        }
        public static int GetInt(string name) {
            // Flooring rounds toward negative infinity rather than toward zero: a stored 2.9 gives
            // 2, and -0.5 gives -1.
            return Mathf.FloorToInt(Singleton<MasterManager>.Instance.SystemConsts.Find(name).Value);
        }

        public static string TARIS_PCID = "PC000";
        public static string IRONBASE_SCENE = "IB";
        public static string IRONBASE_RELATION = "F_IB_OPEN_0010";

        public static string ALCOHOL_DELIVERY_COUNT = "SF_ALCOHOLNOHIN_COUNT";

        public static string HOID_IRON_SCRAP = "HOID_IRON_SCRAP";
        public static string HOID_HIGHTECH_SCRAP = "HOID_HIGHTECH_SCRAP";
        public static string HOID_NEPH_MATERIAL = "HOID_NEPH_MATERIAL";
        public static string HOID_NEPH_ELEMENT = "HOID_NEPH_ELEMENT";
        public static string HOID_NEPH_NUCLEUS = "HOID_NEPH_NUCLEUS";
        public static string HOID_NEPH_RESETER = "HOID_NEPH_RESETER";
        /// <summary>
        /// Material property names, passed as strings; each must match the shader's property name
        /// character for character or the value is not applied.
        /// </summary>
        public static string DITHER_POWER_PROPERTY_NAME = "_Dither_Power";
        public static string DIRT_POWER_PROPERTY_NAME = "_Dirt_Power";
        public static string RANDOM_COLOR_POWER_PROPERTY_NAME = "_Random_Color_Power";
        public static string TANK_BROKEN_COLOR_PROPERTY_NAME = "_Broken_Color";
        public static string TANK_BROKEN_COLOR_POWER_PROPERTY_NAME = "_Broken_Color_Power";
        public static string EMISSION_POWER_PROPERTY_NAME = "_Emission_Power";
        public static string EMISSION_BASE_POWER_PROPERTY_NAME = "_Emission_Base_Power";
        public static string TANK_ALBEDO_COLOR_PROPERTY_NAME = "_Albedo_Color";
        public static string TANK_ALBEDO_COLOR_DARK_PROPERTY_NAME = "_Albedo_Color_Dark";
        public static string TANK_CAMO_HUE_PROPERTY_NAME = "_Camo_Albedo_Hue_Control";
        public static string TANK_CAMO_SATURATION_PROPERTY_NAME = "_Camo_Albedo_Sturation_Control";
        public static string TANK_CAMO_VALUE_DARK_PROPERTY_NAME = "_Camo_Albedo_Value_Control";

        public static string JOBID_NAME_DOG = "DOG";

        //レンダ3Dビューポジション
        public static Vector3 UI_RENDER3D_POS_STATUS = new Vector3(0, -1000f, 0);
        /// <summary>
        /// The render positions share X and Z and step 500 units further down on Y each time
        /// (-1000, -1500, -2000, -2500), so each 3D view gets its own point below the origin.
        /// </summary>
        public static Vector3 UI_RENDER3D_POS_STATUS_VEHICLE = new Vector3(0, -1500f, 0);
        public static Vector3 UI_RENDER3D_POS_BOARDING = new Vector3(0, -2000f, 0);
        public static Vector3 UI_RENDER3D_POS_LIBRARY = new Vector3(0, -2500f, 0);

        /// <summary>
        /// Names for the field, wall and bullet colliders and for the wheel stop, compared as
        /// strings wherever they are used.
        /// </summary>
        public static string FIELD_COLLISION = "Collision_Field";
        public static string WALL_COLLISION = "Collision_Wall";
        public static string BULLET_COLLISION = "Collision_bullet";
        public static string WHEEL_STOP = "WheelStop";

        /// <summary>
        /// 敵キャラクターの表示キャパシティ
        /// </summary>
        public static int ENEMY_CAPACITY = 100;
    }

    public static class ConstList {
        /// <summary>
        /// Same lookup pattern as Const.Get, but against the list table, so one name yields several
        /// floats.
        /// </summary>
        public static float[] Get(string name) {
            return Singleton<MasterManager>.Instance.SystemConstsList.Find(name).Value;
        }
    }

}
