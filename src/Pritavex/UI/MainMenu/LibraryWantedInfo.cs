/*
 * Shows one enemy's wanted entry in a library view: its name, its prize money, its description, a
 * stamp and a 3D model that can be turned with a horizontal camera axis. SetUpParameter chooses
 * between the filled entry and a "？？？" entry when the entity is null. The model is loaded
 * asynchronously through _menuRender, and ModelLoadCallBack then applies the enemy's library
 * position and scale. Each frame, Update adds input to the yaw angle. When a new active model
 * appears, it sets that model's animators to unscaled time and triggers the enemy's first act
 * motion. OnDisable clears the rendered model.
 */
using UnityEngine;
using TMPro;
using Pritavex.Core;
using Pritavex.Character;

namespace Pritavex.UI.MainMenu
{
    public class LibraryWantedInfo : MonoBehaviour
    {
        [Header("3DRender")]
        [SerializeField] private MenuRenderEnemy _menuRender;
        [Header("EnemyData")]
        [SerializeField] private TextMeshProUGUI _textCaharaName;
        [SerializeField] private TextMeshProUGUI _textGOLD;
        [SerializeField] private TextMeshProUGUI _textDescription;
        [SerializeField] private GameObject _stampObj;

        private EnemyEntity _enemyEntity;
        /// <summary>
        /// Accumulated yaw in degrees that Update applies to the model. It grows by axis × unscaled
        /// delta × 100, so an axis of 0.5 at 1/60 s adds about 0.83 degrees per frame. It is not
        /// reset when a different enemy is shown.
        /// </summary>
        private float _autoRotationWait;
        /// <summary>
        /// The last model instance seen by Update, so the animator setup runs only once for each
        /// newly loaded model.
        /// </summary>
        private GameObject _model;

        public EnemyEntity EnemyEntity
        {
            get { return _enemyEntity; }
        }
        /// <summary>
        /// Clears only the texts and hides the render object. The stamp, the cached entity and the
        /// rendered model are left as they are.
        /// </summary>
        public void SetEmpty()
        {
            _textCaharaName.text = "";
            _textGOLD.text = "";
            _textDescription.text = "";
            _menuRender.gameObject.SetActive(false);
        }

        /// <summary>
        /// enable false refreshes the texts but leaves the current model and render state as
        /// they are. The stamp is set in both branches.
        /// </summary>
        public void SetUpParameter(EnemyEntity entity, bool isNew = false, bool enable = true)
        {
            _enemyEntity = entity;
            if (entity == null)
            {
                UpdateEnemyHide();
            }
            else
            {
                UpdateEnemy(enable);
            }
            SetStamp(isNew);
        }

        private void UpdateEnemy(bool loadModel)
        {
            // Assumes _enemyEntity is non-null; SetUpParameter only calls this branch in that
            // case.
            _textCaharaName.text = string.Format("{0}", _enemyEntity.MasterData.Name);
            // The prize money and the description both come from the wanted master entry looked up
            // by EnemyId. The money is shown with thousands separators.
            _textGOLD.text = string.Format("{0}", Get3DigitFormatStr(Singleton<MasterManager>.Instance.Wanteds.Find(_enemyEntity.EnemyId).PrizeMoney));
            _textDescription.text = Singleton<MasterManager>.Instance.Wanteds.Find(_enemyEntity.EnemyId).Description;

            // With loadModel false, whatever model _menuRender already holds stays on screen
            // beside the new texts.
            if (loadModel)
            {
                _menuRender.gameObject.SetActive(true);
                _menuRender.LoadModel(_enemyEntity, Const.UI_RENDER3D_POS_LIBRARY, ModelLoadCallBack);
            }
            // Only the filled branch makes this object active. The hidden branch leaves the
            // object's visibility unchanged.
            SetVisible(true);
        }

        private void UpdateEnemyHide()
        {
            _textCaharaName.text = "？？？";
            _textGOLD.text = "？？？";
            _textDescription.text = "";
            _menuRender.gameObject.SetActive(false);
            // Unlike SetEmpty, this also drops the rendered model, so a later UpdateEnemy must
            // load it again.
            _menuRender.ClearRender3D();
        }
      
        public void SetVisible(bool visible)
        {
            this.gameObject.SetActive(visible);
        }

        private void SetStamp(bool visible)
        {
            _stampObj.SetActive(visible);
        }

        public void PlayAnimation()
        {
        }

        private string Get3DigitFormatStr(int val)
        {
            // "#,0" gives group separators and no decimals. For example, 1234567 becomes
            // "1,234,567" under a culture that uses commas.
            return string.Format("{0:#,0}", val);
        }

        /// <summary>
        /// Runs after LoadModel has finished. The library position and scale from the enemy's
        /// master data override the model's local transform.
        /// </summary>
        private void ModelLoadCallBack(bool mountUpdate)
        {
            GameObject gameObject = _menuRender.GetModel();
            if (gameObject != null)
            {
                gameObject.transform.localPosition = new Vector3(_enemyEntity.MasterData.LibraryPosition.x, _enemyEntity.MasterData.LibraryPosition.y, _enemyEntity.MasterData.LibraryPosition.z);
                gameObject.transform.localScale = new Vector3(_enemyEntity.MasterData.LibraryScale, _enemyEntity.MasterData.LibraryScale, _enemyEntity.MasterData.LibraryScale);
            }
        }

        private void Update()
        {
            var horizontalValue = Input.GetAxis("Camera Horizontal");

            // A 0.2 dead zone keeps small stick drift from turning the model.
            if (Mathf.Abs(horizontalValue) > 0.2f)
            {
                // Unscaled time keeps rotation working while Time.timeScale is 0.
                _autoRotationWait += horizontalValue * (Time.unscaledDeltaTime * 100.0f);
            }

            GameObject gameObject = _menuRender.GetModel();
            // Unity's overloaded != also treats destroyed objects as null, so a replaced model
            // passes this check once.
            if (gameObject != null && gameObject.activeSelf && _model != gameObject)
            {
                _model = gameObject;
                foreach (Transform child in _model.GetComponentsInChildren<Transform>())
                {
                    if (child.gameObject.GetComponent<Animator>() != null)
                    {
                        Animator animator = child.gameObject.GetComponent<Animator>();
                        // Unscaled time lets the idle motion play even when game time is stopped.
                        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                        var enemyParam = Singleton<MasterManager>.Instance.Enemies.Find(_menuRender.GetID());
                        // The enemy is looked up by the ID that _menuRender reports, not by
                        // _enemyEntity. Only its first act ID is used.
                        var actParam = Singleton<MasterManager>.Instance.EnemyActs.Find(enemyParam.EnemyActIds[0]);
                        if (actParam != null)
                        {
                            animator.SetInteger("ActType", actParam.MotionNumber);
                            animator.SetTrigger("ActTrigger");
                        }
                    }
                }
            }

            if (_model != gameObject && gameObject.activeSelf)
            {
                _model = gameObject;
            }

            if (_model != null)
            {
                _model.transform.localRotation = Quaternion.Euler(_model.transform.localRotation.x, _autoRotationWait, _model.transform.localRotation.y);
            }
        }

        private void OnDisable()
        {
            _menuRender.ClearRender3D();
        }
    }
}
