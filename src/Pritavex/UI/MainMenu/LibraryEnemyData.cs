/*
 * Fills an enemy-library panel from one selected enemy: its name, experience, gold, description, a
 * rotatable 3D model, five elemental resistance bars and the names of the items it can drop.
 * SetUpParameter is the entry point. It stores the entity, then either fills every field from
 * master data or resets the fields to placeholders, and the resistance and drop helpers hide their
 * sections when the stored entity is null. The model loads through a render component whose
 * callback places and scales it. Update turns the model from the camera-horizontal axis and starts
 * its first act animation when a new model appears, and disabling the object clears the render.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using System.Collections.Generic;
using System;
using Cysharp.Threading.Tasks;
using Pritavex.UI;

namespace Pritavex.UI.MainMenu{
    public class LibraryEnemyData : MonoBehaviour {
        [HeaderAttribute("3DRender")]
        [SerializeField] private MenuRenderEnemy _menuRender;

        [HeaderAttribute("EnemyData")]
        [SerializeField] private TextMeshProUGUI _textCaharaName;
        [SerializeField] private TextMeshProUGUI _textEXP;
        [SerializeField] private TextMeshProUGUI _textGOLD;
        [SerializeField] private TextMeshProUGUI _textDescription;

        [SerializeField, Header("属性耐性親オブジェ通常")] private GameObject[] _attributeResistancesStrong;
        [SerializeField, Header("属性耐性親オブジェ弱点")] private GameObject[] _attributeResistancesWeak;
        [SerializeField, Header("属性耐性のバー通常")] private Image[] _barAttributeResistancesStrong;
        [SerializeField, Header("属性耐性のバー弱点")] private Image[] _barAttributeResistancessWeak;
        [SerializeField, Header("属性耐性のアイコン通常")] private Image[] _iconAttributeResistancesStrong;
        [SerializeField, Header("属性耐性のアイコン弱点")] private Image[] _iconAttributeResistancesWeak;
        [SerializeField, Header("属性のアイコン強い")] private TextMeshProUGUI[] _textAttributeResistancesStrong;
        [SerializeField, Header("属性のアイコン弱点")] private TextMeshProUGUI[] _textAttributeResistancesWeak;

        [HeaderAttribute("DropItem")]
        [SerializeField] private TextMeshProUGUI[] _textDropItems;

        [SerializeField, Header("属性耐性親")] private GameObject _attributeRoot;
        [SerializeField, Header("ドロップアイテム親")] private GameObject _dropItemRoot;

        // 選択中の敵データ
        private EnemyEntity _enemyEntity;
        /// <summary>
        /// Last entity passed to SetUpParameter, or null after a reset.
        /// </summary>
        public EnemyEntity EnemyEntity => _enemyEntity;

        // モデルの回転角度
        private float _autoRotationWait = 0f;
        // モデルデータを保持
        private GameObject _model;

        /// <summary>
        /// モデル読み込みを手動にする
        /// </summary>
        public void SetModelLoadThrough() {
            // Only sets a flag on the render component; how that flag changes loading is decided
            // inside that component.
            _menuRender._throughLoad = true;
        }

        /// <summary>
        /// データ更新処理
        /// </summary>
        public void SetUpParameter(EnemyEntity entity) {
            // Stored before the null check so that the resistance and drop helpers called from
            // UpdateEnemyHide see null and hide their sections.
            _enemyEntity = entity;
            if(entity == null) {
                // Unlike UpdateEnemy, this path does not change the panel's own active state.
                UpdateEnemyHide();
                return;
            }

            UpdateEnemy();
        }

        #region 敵の更新
        /// <summary>
        /// 敵を更新
        /// </summary>
        private void UpdateEnemy() {
            _textCaharaName.text = $"{_enemyEntity.MasterData.Name}";
            _textEXP.text = $"{_enemyEntity.MasterData.Exp}";
            _textGOLD.text = $"{_enemyEntity.MasterData.Gold}";
            _textDescription.text = _enemyEntity.MasterData.Description;
            _menuRender.gameObject.SetActive(true);
            // Loading may finish after this method returns. ModelLoadCallBack then positions and
            // scales the model using whatever entity is stored at that moment.
            _menuRender.LoadModel(_enemyEntity, Const.UI_RENDER3D_POS_LIBRARY, ModelLoadCallBack);
            UpdateResistances();
            UpdateDropItem();
            // Activates the panel last, after every field has been filled.
            SetVisible(true);
        }

        /// <summary>
        /// 非表示にして初期化もする
        /// </summary>
        private void UpdateEnemyHide() {
            _textCaharaName.text = "？？？";
            _textEXP.text = "？？？";
            _textGOLD.text = "？？？";
            _textDescription.text = "";
            _menuRender.gameObject.SetActive(false);
            // Removes the previous enemy's model, so an enemy selected later starts from an empty
            // render.
            _menuRender.ClearRender3D();
            UpdateResistances();
            UpdateDropItem();
        }

        /// <summary>
        /// Vsible更新
        /// </summary>
        public void SetVisible(bool visible) {
            // Deactivating the GameObject also runs OnDisable, which clears the 3D render.
            this.gameObject.SetActive(visible);
        }
        #endregion

        #region スクリプトから再生するアニメーション
        public void PlayAnimation() {
        }
        #endregion

        #region 属性耐性参照
        private void UpdateResistances() {
            if(_enemyEntity == null) {
                _attributeRoot.gameObject.SetActive(false);
                return;
            }

            _attributeRoot.gameObject.SetActive(true);
            int max = Const.GetInt("PARAMETER_MAX_RESISTANCE");
            // The resistances come from the enemy master table looked up by EnemyId, once per
            // element, rather than from the entity's own MasterData.
            int fire = Singleton<MasterManager>.Instance.Enemies.Find(_enemyEntity.EnemyId).FireResistance;
            int lightning = Singleton<MasterManager>.Instance.Enemies.Find(_enemyEntity.EnemyId).LightningResistance;
            int sonic = Singleton<MasterManager>.Instance.Enemies.Find(_enemyEntity.EnemyId).SonicResistance;
            int cold = Singleton<MasterManager>.Instance.Enemies.Find(_enemyEntity.EnemyId).ColdResistance;
            int beam = Singleton<MasterManager>.Instance.Enemies.Find(_enemyEntity.EnemyId).BeamResistance;

            // The list order fixes which UI slot shows which element: 0 fire, 1 lightning, 2
            // sonic, 3 cold, 4 beam. Every serialized array indexed in the loop needs at least
            // five elements.
            List<int> adjustmentList = new List<int>();
            adjustmentList.Add(fire);
            adjustmentList.Add(lightning);
            adjustmentList.Add(sonic);
            adjustmentList.Add(cold);
            adjustmentList.Add(beam);

            for(int resistanceIndex = 0;resistanceIndex < adjustmentList.Count;resistanceIndex++) {
                // 属性耐性の値に応じてカラーを変える
                if(adjustmentList[resistanceIndex] < Const.GetInt("ATTRIBUTE_EFFECTIVE_ENEMY_RED")) {
                    _textAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                    _barAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                    _iconAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.RED);

                } else if(adjustmentList[resistanceIndex] < Const.GetInt("ATTRIBUTE_EFFECTIVE_ENEMY_BLUE")) {
                    _textAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);
                    _barAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);
                    _iconAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);

                } else {
                    _textAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                    _barAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                    _iconAttributeResistancesStrong[resistanceIndex].color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                }

                // Only the strong set is shown here; every weak object is switched off for each
                // element.
                _attributeResistancesStrong[resistanceIndex].SetActive(true);
                _attributeResistancesWeak[resistanceIndex].SetActive(false);
                // The sign is flipped before dividing, so only negative resistances fill the bar.
                // With a max of 100, a resistance of -40 gives 40/100 = 0.4, -150 clamps to 1.0,
                // and +20 gives -0.2, which clamps to 0 and leaves the bar empty.
                _barAttributeResistancesStrong[resistanceIndex].fillAmount = Mathf.Clamp((adjustmentList[resistanceIndex] * -1) / (float)max,0.0f,1.0f); 
            }
        }
        #endregion

        #region ドロップアイテム
        private void UpdateDropItem() {
            if(_enemyEntity == null) {
                _dropItemRoot.gameObject.SetActive(false);
                return;
            }
            _dropItemRoot.gameObject.SetActive(true);

            string itemSupplierId;

            // EASY reads supplier slot 1, and every other listed difficulty reads slot 2. Slot 0
            // is not read here, and an unlisted difficulty throws instead of showing some other
            // list.
            switch(Singleton<GameManager>.Instance.Difficulty) {
                case GameManager.SaveData.Difficulty.EASY:
                    itemSupplierId = _enemyEntity.MasterData.ItemSupplierId[1];
                    break;

                case GameManager.SaveData.Difficulty.NORMAL:
                case GameManager.SaveData.Difficulty.HARD:
                case GameManager.SaveData.Difficulty.VERYHARD:
                case GameManager.SaveData.Difficulty.EXTREME:
                    itemSupplierId = _enemyEntity.MasterData.ItemSupplierId[2];
                    break;

                default:
                    throw new Exception(Singleton<GameManager>.Instance.Difficulty + ":未実装の難易度");
            }
            List<string> dropItemIdList = new List<string>();
            
            foreach(MmItemSupplier.ItemLot itemLot in Singleton<MasterManager>.Instance.ItemSuppliers.Find(itemSupplierId).ItemLots) {
                // Empty lots are skipped, so later items move up and no blank line appears between
                // the names.
                if(string.IsNullOrEmpty(itemLot.ItemId)){
                    continue;
                }
                // The rarity tag is removed so the ID can match the keys of the item tables
                // searched in GetItemName.
                string itemId = UiUtils.DeleteItemIdRarityTag(itemLot.ItemId);
                dropItemIdList.Add(itemId);
            }

            // Slots are filled in lot order. Leftover slots are cleared so that names from a
            // previous enemy do not remain, and lots beyond the slot count are not shown.
            for(int dropItemIndex = 0;dropItemIndex < _textDropItems.Length;dropItemIndex++) {
                if(dropItemIndex < dropItemIdList.Count) {
                    _textDropItems[dropItemIndex].text = this.GetItemName(dropItemIdList[dropItemIndex]);
                } else {
                    _textDropItems[dropItemIndex].text = "";
                }
            }
        }
        /// <summary>
        /// 指定したアイテムIDから武器名を取得する
        /// </summary>
        private string GetItemName(string itemId) {
            // The tables are checked in a fixed order, and the first one holding the ID supplies
            // the public name. An ID found in none of them yields the fixed message below instead
            // of throwing.
            string itemName;
            if(Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(itemId)) {
                itemName = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(itemId).PublicName;
            } else if(Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.ContainsKey(itemId)) {
                itemName = Singleton<MasterManager>.Instance.ItemHumanWeapons.Find(itemId).PublicName;
            } else if(Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.ContainsKey(itemId)) {
                itemName = Singleton<MasterManager>.Instance.ItemHumanProtectors.Find(itemId).PublicName;
            } else if(Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(itemId)) {
                itemName = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(itemId).PublicName;
            } else if(Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(itemId)) {
                itemName = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(itemId).PublicName;
            } else if(Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.ContainsKey(itemId)) {
                itemName = Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Find(itemId).PublicName;
            } else {
                // 存在しないアイテムについては運営がミスしたものとする
                // 実行したとしてもエラー表記がされるだけ
                itemName = "[ERROR]存在しないアイテム";
            }

            return itemName;
        }
        #endregion

        #region コールバック
        private void ModelLoadCallBack(bool mountUpdate) {
            // Runs when the render component finishes loading. If no model is available, the
            // transform is left as it was loaded.
            GameObject model = _menuRender.GetModel();
            if(model != null) {
                // マスタで選択している場所から浮かせている場所に移動させる
                model.transform.localPosition = new Vector3(_enemyEntity.MasterData.LibraryPosition.x,_enemyEntity.MasterData.LibraryPosition.y,_enemyEntity.MasterData.LibraryPosition.z);
                // 図鑑で見きれているのでスケールサイズを調整する
                model.transform.localScale = new Vector3(_enemyEntity.MasterData.LibraryScale,_enemyEntity.MasterData.LibraryScale,_enemyEntity.MasterData.LibraryScale);
            }
        }
        #endregion

        #region 基本処理
        private void Update() {
            // Camera axis input also drives the menu model. Values within 0.2 of zero are ignored
            // as a dead zone.
            float horizontal = Input.GetAxis("Camera Horizontal");

            if(Mathf.Abs(horizontal) > 0.2f) {
                // Unscaled time keeps the rotation working while the game's time scale is zero. At
                // full deflection the yaw grows by 100 degrees per second; for example, axis 0.5
                // over 0.02 s adds 1 degree. The angle is never reset, so a newly loaded enemy
                // keeps the current facing.
                _autoRotationWait += horizontal * (Time.unscaledDeltaTime * 100);
            }

            // モデルが変わった時に処理
            GameObject model = _menuRender.GetModel();
            // A model counts as new only once it is active and differs from the one last seen, so
            // the animator setup runs once per model.
            if(model != null && model.activeSelf && _model != model) {
                _model = model;

                // アニメーション情報を取得
                foreach(Transform transform in _model.GetComponentsInChildren<Transform>()) {
                    if(transform.gameObject.GetComponent<Animator>() != null) {
                        Animator animator = transform.gameObject.GetComponent<Animator>();
                        // ゲーム中だとバグる
                        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

                        // The enemy is looked up by the render component's ID, and the first entry
                        // of its act list supplies the motion number passed to the animator.
                        MmEnemy.Param param = Singleton<MasterManager>.Instance.Enemies.Find(_menuRender.GetID());
                        // 仮作成待機モーションを流す
                        MmEnemyAct.Param enemyAct = Singleton<MasterManager>.Instance.EnemyActs.Find(param.EnemyActIds[0]);
                        if(enemyAct != null) {
                            // The motion number is set before the trigger fires, so the animator's
                            // transition reads the new value.
                            animator.SetInteger("ActType",enemyAct.MotionNumber);
                            animator.SetTrigger("ActTrigger");
                        }
                    }
                }
            }

            if(_model != model && model.activeSelf) {
                _model = model;
            }

            if(_model != null) {
                // The rotation is rebuilt every frame from the accumulated yaw, so the stored
                // angle, not the model's previous rotation, sets the heading.
                _model.transform.localRotation = Quaternion.Euler(_model.transform.localRotation.x,_autoRotationWait,_model.transform.localRotation.y);
            }

        }

        private void OnDisable() {
            // Clears the render whenever this panel is hidden or a parent is deactivated.
            _menuRender.ClearRender3D();
        }
        #endregion
    }
}
