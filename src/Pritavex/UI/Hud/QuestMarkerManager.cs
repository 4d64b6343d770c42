/*
 * Builds HUD quest markers for active quest checkpoints that are released but not yet cleared, and
 * rebuilds all of them from master data when asked. Callers call SetDirty, and the next Update
 * after save data is initialized runs Refresh. Refresh clears the existing markers and minimap
 * icons, then handles each checkpoint in one of two ways. If the current scene matches the
 * checkpoint's indoor scene, it marks the indoor target object. Otherwise it marks the map jumps
 * whose scene can reach that indoor scene through the map path data. Marker names encode quest,
 * bit and target, so a name that is already registered prevents a duplicate, and a hide counter
 * lets several callers hide the markers together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.Interact;
using TMPro;


namespace Pritavex.UI.Hud
{
	/// <summary>
	/// クエストカテゴリに依存しないクエストマーカーの制御を行う
	/// マーカーの目標座標を計算するために、大量のマスタの走査が必要なため負荷分散のため本クラスによる集約が必要
	/// </summary>
	public class QuestMarkerManager : Singleton<QuestMarkerManager>
	{
		/// <summary>
		/// Identified-object marker name is quest id, checkpoint bit and target id, e.g. quest
		/// "Q1", bit 4, target "door" gives "Q1:4:[door]".
		/// </summary>
		private static readonly string IDENTIFIED_FORMAT = "{0}:{1}:[{2}]";
		private static readonly string MAP_JUMP_FORMAT = "{0}:{1}:[{2}:{3}]";

		/// <summary>
		/// Target transform of the most recently created marker, overwritten by each new one.
		/// </summary>
		public static Transform QuestMarkerTransform;

		/// <summary>
		/// Scene owners on the current PathFinding branch; pushed on descent and popped on every
		/// return, so it is empty between searches.
		/// </summary>
		private List<string> _passed = new List<string>();
		[SerializeField]
		private GameObject _prefabQuestMarker;
		[SerializeField]
		private Transform _markersParent;

		/// <summary>
		/// Many SetDirty calls within one frame collapse into a single Refresh in Update.
		/// </summary>
		private bool _dirty = false;


		/// <summary>
		/// Returns true only when the quest exists and has a checkpoint with exactly this bit;
		/// questGuide can be set even when false is returned.
		/// </summary>
		private static bool GetDefine(string questId, int bit, out IQuestGuideMaster questGuide, out ICheckPointMaster checkPoint)
		{
			bool find = false;
			questGuide = null;
			checkPoint = null;
			if (MasterManager.Instance.Quests.ContainsKey(questId)) {
				questGuide = MasterManager.Instance.Quests[questId];
				if (questGuide != null) {
					foreach (var item in questGuide.CheckPoints) {
						if (item.Bit == bit) {
							checkPoint = item;
							find = true;
							break;
						}
					}
				}
			}
			return find;
		}


		private void MarkAtIdentifiedObject(IQuestGuideMaster questGuide, ICheckPointMaster checkPoint, IdentifiedObject target)
		{
			string name = string.Format(IDENTIFIED_FORMAT, questGuide.QuestId, checkPoint.Bit, target.Id);
			// A registered name means this quest, bit and target already has a marker, so repeat
			// calls do nothing.
			if (!IdentifiedObjectManager.Exists(name)) {
				GameObject q = Instantiate(_prefabQuestMarker, _markersParent);
				IdentifiedObject io = q.GetComponent<IdentifiedObject>();
				io.Register(name);
				QuestMarker marker = q.GetComponent<QuestMarker>();
				marker.Initialize(questGuide, checkPoint, target.transform);
				QuestMarkerTransform = target.transform;
			}
		}


		private void MarkAtMapJump(IQuestGuideMaster questGuide, ICheckPointMaster checkPoint, MapJumpHandler target)
		{
			string name = string.Format(MAP_JUMP_FORMAT, questGuide.QuestId, checkPoint.Bit, target.SceneName, target.PointName);
			if (!IdentifiedObjectManager.Exists(name)) {
				// Map jump markers become children of this object itself, unlike identified-object
				// markers.
				GameObject q = Instantiate(_prefabQuestMarker, transform);
				IdentifiedObject io = q.GetComponent<IdentifiedObject>();
				io.Register(name);
				QuestMarker marker = q.GetComponent<QuestMarker>();
				marker.Initialize(questGuide, checkPoint, target.transform);

				QuestMarkerTransform = target.transform;
			}
		}


		private void CreateForCheckPoint(IQuestGuideMaster questGuide, ICheckPointMaster checkPoint)
		{
			// Checkpoints lacking an indoor scene or target get no marker.
			if (string.IsNullOrEmpty(checkPoint.IndoorScene) || string.IsNullOrEmpty(checkPoint.IndoorTarget))
				return;

			// Prefix match, e.g. indoor scene "House" matches current scene "House_2F".
			if (MapJumpManager.Instance.CurrentSceneName.StartsWith(checkPoint.IndoorScene)) {
				try {
					GameObject qo = IdentifiedObjectManager.Get(checkPoint.IndoorTarget, true);
					MarkAtIdentifiedObject(questGuide, checkPoint, qo.GetComponent<IdentifiedObject>());
				}
				catch (ArgumentException) {
					// クエスト用オブジェクトが存在しない場合は、マーカーは表示しない。
				}
			}
			else {
				// 屋内にいないなら、対応するマップジャンプを探す
				var maps = FindObjectsOfType<MapJumpHandler>();
				for (int i = 0; i < maps.Length; i++) {
					var item = maps[i];
					// Searches every path entry whose owner starts with the handler's scene; a
					// handler found by several entries is deduplicated by the name check in
					// MarkAtMapJump.
					foreach (var path in MasterManager.Instance.MapPaths.list.Where(x => x.Owner.StartsWith(item.SceneName)).ToList()) {
						if (PathFinding(path, checkPoint.IndoorScene))
							MarkAtMapJump(questGuide, checkPoint, item);
					}
				}
			}
		}


		/// <summary>
		/// Depth-first search; e.g. paths A→B→C with goal C: A fails both checks, A is pushed, B's
		/// paths contain C, so true returns and A is popped.
		/// </summary>
		private bool PathFinding(MmMapPath.PathList pathList, string goal)
		{
			if (pathList.Owner.StartsWith(goal))
				return true;

			if (pathList.Paths.Contains(goal))
				return true;

			if (_passed.Contains(pathList.Owner))
				return false;

			_passed.Add(pathList.Owner);
			foreach (var item in pathList.Paths) {
				//全部直接経路データ上にあるのでこれで無限ループすることはない
				var next = MasterManager.Instance.MapPaths.list.Where(x => x.Owner == item).FirstOrDefault();
				// A null Owner means no path entry exists for this neighbour, so it is skipped.
				if (next.Owner != null && PathFinding(next, goal)) {
					_passed.RemoveAt(_passed.Count - 1);
					return true;
				}
			}
			_passed.RemoveAt(_passed.Count - 1);
			return false;
		}


		/// <summary>
		/// Unlike Refresh, this ignores release and clear flags; an unknown quest or bit does
		/// nothing.
		/// </summary>
		public void Create(string questId, int bit)
		{
			if(GetDefine(questId, bit, out var q, out var c))
				CreateForCheckPoint(q, c);
		}


		/// <summary> マーカーを全削除して、再生成する </summary>
		public void Refresh()
		{
			// Clearing first makes checkpoints that were cleared since the last refresh lose their
			// markers.
			QuestMarker.ClearAll();
			MiniMapController.Instance.ClearQuestMarkerIcon();
			foreach (var questId in MasterManager.Instance.Quests.Keys) {
				if(GameManager.Instance.IsActiveQuest(questId)) {
					var questGuide = MasterManager.Instance.Quests[questId];
					foreach(var checkPoint in questGuide.CheckPoints) {
						// Bits of zero or less never get markers.
						if(checkPoint.Bit>0) {
							bool released = QuestFlagManager.Instance.GetQuestReleaseFlag(questId, checkPoint.Bit);
							bool cleared = QuestFlagManager.Instance.GetQuestClearFlag(questId, checkPoint.Bit);
							if(released&&!cleared) {
								CreateForCheckPoint(questGuide, checkPoint);
							}
						}
					}
				}
			}
		}


		public void SetDirty()
		{
			_dirty = true;
		}


		//メモリーの関係でLateUpdateだとクエスト受注時だけ処理落ちしてしまうので、Updateで次フレームに処理を回す
		private void Update()
		{
			// While save data is uninitialized, _dirty stays set, so the refresh is deferred
			// rather than lost.
			if(GameManager.IsSaveDataInitialized)
			if (_dirty) {
				_dirty = false;
				Refresh();
			}
		}


		/// <summary>
		/// Markers reappear only after every RequestHide has a matching ReleaseHide.
		/// </summary>
		private int _hideRequestCount = 0;
		public void RequestHide()
		{
			_hideRequestCount++;
			if(_hideRequestCount>0) {
				SetVisible(false);
			}
		}

		public void ReleaseHide()
		{
			_hideRequestCount--;
			if(_hideRequestCount<=0) {
				// Clamping keeps an extra ReleaseHide from requiring an extra one later.
				_hideRequestCount = 0;
				SetVisible(true);
			}
		}

		public void SetVisible(bool visibleFlag)
		{
			// Deactivating this object also stops Update, so pending refreshes wait until it is
			// visible again.
			this.gameObject.SetActive(visibleFlag);
		}
	}
}
