/*
 * Drives a dog character's Animator and shows its worn equipment models. OnUpdate ties animation
 * playback speed to the brain entity's speed ratio, and CustomUpdateAnimator passes the dead and
 * guard flags to the Animator. The Start coroutine waits for the game manager and the DogBrain,
 * then caches the "vest" child transforms and a list of collar, protector and belt asset names.
 * After that, Update hides every listed model whenever the equipped collar or protector changes,
 * shows only the current ones, and toggles the weapon mount parts.
 */
using UnityEngine;
using Dogs.Master;
using Dogs.Item;
using Dogs.Core;

namespace Dogs.Character
{
	[RequireComponent(typeof(Animator))]
	public class DogBehavior : CharacterBehavior
	{
		[Header("Model Setup")]
		[SerializeField]
		private GameObject _spotlightPrefab = null;
		[SerializeField]
		private GameObject _footStepPrefab = null;
		[SerializeField]
		private Material _footPrintMaterial = null;
		[SerializeField]
		private float _footPrintSize;
		[SerializeField]
		private GameObject _dynamicBoneSettings = null;

		[Header("Act Status")]
		[SerializeField]
		private bool _dead = false;
		[SerializeField]
		private bool _guard = false;

		private bool _unresponsive = false;

		public bool Unresponsive
		{
			get { return _unresponsive; }
			set { _unresponsive = value; }
		}

		protected override void OnAwake() { }	
				
		protected override void OnUpdate()
		{
			// Playback speed follows the entity, so a speed ratio of 0.5 plays every animation at
			// half speed.
			Animator.speed = Brain.GetEntity().GetSpeedRatio();			
		}
						
		public void Die()
		{
			_dead = true;
		}

		public void Revive()
		{
			_dead = false;
		}

		public bool Guard
		{
			get { return _guard; }
			set { _guard = value; }
		}

		public GameObject GetDynamicBoneSettings()
		{
			return _dynamicBoneSettings;
		}

		/// <summary>
		/// Die, Revive and Guard only change fields, and the Animator sees those changes only when
		/// this runs.
		/// </summary>
		protected override void CustomUpdateAnimator()
		{
			Animator.SetBool("Dead", _dead);
			Animator.SetBool("Guard", _guard);
		}

		public bool IsDead()
		{
			return _dead;
		}

		#region Clothes

		private const string MOUNT_OBJECT_NAME = "dwep_mount00";
		private const string MOUNT_BASE_NAME = "mount_Base";
		private const string ASSETS_ROOT_NAME = "vest";

		private Transform m_assetsRoot;
		private Transform m_mountObject;
		private Transform m_mountBase;
		private string[] m_assetNames;

		private DogBrain m_brain;
		private CharacterEntity m_entity;
		private ItemEntity m_lastCollar;
		private ItemEntity m_lastVest;

		private bool m_started = false;

		/// <summary>
		/// The waits come first because m_brain is read only after the game manager is ready.
		/// m_started is set last, so Update does nothing until every cached field is filled.
		/// </summary>
		private System.Collections.IEnumerator Start()
		{
			yield return new WaitUntil(() => { return GameManager.IsReady(); });

			m_brain = GetComponent<DogBrain>();
			yield return new WaitUntil(() => { return m_brain.IsInitialized; });

			m_entity = m_brain.GetEntity();

			m_assetsRoot = m_brain.transform.Find(ASSETS_ROOT_NAME);
			m_mountObject = m_assetsRoot.Find(MOUNT_OBJECT_NAME);
			m_mountBase = m_assetsRoot.Find(MOUNT_BASE_NAME);

			// Empty asset names are skipped because they match no child. Duplicates are dropped so
			// each model is looked up only once per refresh.
			var names = new System.Collections.Generic.List<string>();
			foreach (MmItem.Param itemData in MasterManager.Items.List)
			{
				if (itemData.ItemType == ItemType.COLLAR || itemData.ItemType == ItemType.PROTECTOR)
				{
					if (string.IsNullOrEmpty(itemData.AssetName))
					{
						continue;
					}
					
					if (!names.Contains(itemData.AssetName))
					{
						names.Add(itemData.AssetName);
					}
				}
			}

			// "belt" is added even when no item uses it, so the hide loop in Update can also turn
			// it off.
			if (!names.Contains("belt"))
			{
				names.Add("belt");
			}

			m_assetNames = names.ToArray();

			m_started = true;
		}

		private bool m_initClothes = false;
		private void Update()
		{
			if (!m_started) { return; }

			// チェック変更
			ItemEntity curCollar = m_entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR, true);
			ItemEntity curVest = m_entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR, true);
			// m_initClothes forces a first refresh, because at start both slots may be null and
			// would match the null last values.
			if (!m_initClothes || curCollar != m_lastCollar || curVest != m_lastVest)
			{
				m_initClothes = true;

				// カレントのみ表示
				foreach (string n in m_assetNames)
				{
					Transform t = m_assetsRoot.Find(n);
					if (t != null)
					{
						t.gameObject.SetActive(false);
					}
				}
				
				ActiveAsset(curCollar);
				ActiveAsset(curVest);
                // The belt is shown only when no vest is equipped; it is in the hide list,
                // so it is hidden again when a vest is equipped later.
                if (curVest == null)
                {
					ActiveAsset("belt");
                }

            }
			m_lastCollar = curCollar;
			m_lastVest = curVest;

			// マウントパーツ
			bool isActiveMount = (m_entity.GetEquipmentId(CharacterEntity.EquipSlot.WEAPON_CENTER) != 0
				|| m_entity.GetEquipmentId(CharacterEntity.EquipSlot.WEAPON_LEFT) != 0
				|| m_entity.GetEquipmentId(CharacterEntity.EquipSlot.WEAPON_RIGHT) != 0);
			m_mountObject.gameObject.SetActive(isActiveMount);
			m_mountBase.gameObject.SetActive(isActiveMount);
		}

		private void ActiveAsset(ItemEntity item)
		{
			if (item != null)
			{
				ActiveAsset(item.AssetName);
			}
		}

		/// <summary>
		/// The name is looked up among the vest root's children. If no child matches, nothing is
		/// shown.
		/// </summary>
		private void ActiveAsset(string assetName)
		{
			if (!string.IsNullOrEmpty(assetName))
			{
				Transform model = m_assetsRoot.Find(assetName);
				if (model != null)
				{
					model.gameObject.SetActive(true);
				}
			}
		}

		#endregion

	}
}
