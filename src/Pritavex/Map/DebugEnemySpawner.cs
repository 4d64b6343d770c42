/*
 * Spawns one enemy at the ground point below this spawner for debugging. In STATIC mode,
 * SpawnProcedure spawns at once with the inspector id. In DYNAMIC mode it spawns nothing, and an
 * id set through EnemyId takes effect when SpawnEnemies is called. Each successful spawn destroys
 * the previously tracked enemy first.
 */
using UnityEngine;
using Pritavex.Character;
using Pritavex.Library;
using Pritavex.Core;

namespace Pritavex.Map
{
    /// <summary>
    /// 敵スポーンヒエラルキーコンポーネント、デバッグ用
    /// </summary>
    public class DebugEnemySpawner : SpawnerBase
    {
        private enum EnemyIdSetting : int
        {
            DYNAMIC,    //動的に注入したIDを使用する
            STATIC,     //インスペクタで設定したIDを採用する
        }

        [Header("Spawner define")]
        [SerializeField]
        private string _enemyId;
        [SerializeField]
        private EnemyIdSetting _enemyIdSetting;
        [SerializeField]
        private int _angle;
        [SerializeField]
        private LayerMask _fieldMask;
        [Header("Spawner Size")]
        [SerializeField]
        private float _radius = 60;
        private EnemyBrain _brain;


        /// <summary> IDを外部から注入する際に使用する </summary>
        public string EnemyId { get { return _enemyId; } set { _enemyId = value; } }


        protected override System.Collections.IEnumerator SpawnProcedure()
        {
            if (_enemyIdSetting == EnemyIdSetting.STATIC)
            {
                SpawnEnemies();
            }

            yield break;
        }

        public void SpawnEnemies()
        {
            Vector3 position = transform.position;
            RaycastHit rayInfo;

            Vector3 origin = position + Vector3.up * 5f;

            // The ray starts 5 units above the spawner and runs 10 units, so ground on _fieldMask
            // within 5 units above or below is found. With no hit, nothing is spawned and the
            // previous enemy stays.
            bool isRayHitted = Physics.Raycast(new Ray(origin, Vector3.down), out rayInfo, 5f + 5f, _fieldMask);
            if (isRayHitted)
            {
                if (_brain != null)
                {
                    Destroy(_brain.gameObject);
                }

                Spawn(_enemyId, rayInfo.point);
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="enemyId">エネミーid</param>
        /// <param name="position">座標</param>
        private void Spawn(string enemyId, Vector3 position)
        {
            // MakeEntityId builds the entity id from the enemy id. The delegate does the placement
            // and registration once the asset is instantiated, and _brain is assigned only there.
            EnemyEntity enemy = EnemyEntity.Create(MakeEntityId(enemyId), enemyId);
            AssetUtils.InstantiateEnemyAsset(
                enemy,
                this,
                false,
                delegate (EnemyBrain brain)
                {
                    brain.gameObject.name = enemy.EntityId;
                    brain.transform.position = position;
                    // _angle is used as the yaw in degrees.
                    brain.transform.eulerAngles = new Vector3(0.0f, _angle, 0.0f);
                    brain.GetComponentInChildren<EnemyFxController>().PreloadEffects(null);
                    brain.SetSpawner(this);
                    brain.gameObject.GetComponent<EnemyAiInput>().SetMoveType(MonsterMoveType);
                    Register(brain);
                    _brain = brain;
                });
        }

        /// <summary>
        /// Always reports success.
        /// </summary>
        public override bool CheckCustom()
        {
            return true;
        }
    }
}
