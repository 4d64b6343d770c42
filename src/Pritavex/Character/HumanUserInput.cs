/*
 * Turns stick, button and camera input into movement, camera changes and menu openings for the
 * human, each time HumanAiInput's UserInputActivity fires while SetEnable(true) is in effect.
 * Enabling subscribes to that event and creates an ActionDetector child that the Interact button
 * drives. Disabling unsubscribes and destroys that child. Moving further from a party member that
 * is already too far away is blocked, and a caution dialog opens; LateUpdate closes the dialog in
 * the first frame that no longer asks for it. A random voice line may also play every 20 seconds.
 */
namespace Pritavex.Character
{
  using Cinemachine;

  using UnityEngine;
  using UnityEngine.AI;
  using UnityEngine.Events;

  using Pritavex.Battle;
  using Pritavex.Core;
  using Pritavex.Interact;
  using Pritavex.Library;
  using Pritavex.Map;
  using Pritavex.UI;
  using Pritavex.UI.MainMenu;


  [RequireComponent(typeof(NavMeshAgent))]
  public class HumanUserInput : MonoBehaviour
  {
    private const string INPUT_HUMAN_MOVE_HORIZONTAL = "Move Horizontal";
    private const string INPUT_HUMAN_MOVE_VERTICAL = "Move Vertical";
    private const string INPUT_CAMERA_HORIZONTAL = "Camera Horizontal";
    private const string INPUT_CAMERA_VERTICAL = "Camera Vertical";
    // ユーザー入力系のメソッドが呼ばれるのは、実はシーン切り替え終了直後で、このタイミングはタイムスケールが
    // 正常復帰していないため、一律にここでTimeクラスを使っている部分でゲームプレイ不具合が生じている。
    // ユーザー入力系だけは、固定フレーム数だけ待ってからユーザー入力を再開させる。
    private const int INPUT_SAFE_FRAMES = 3;

    private ActionDetector _actionDetector;

    /// <summary>
    /// Counts the callbacks that passed the movement checks since the last enable; SetEnable(true)
    /// resets it.
    /// </summary>
    private int _safeFrames = 0;
    private bool _enabled = false;
    /// <summary>
    /// Time.time of the last voice check; it is reset on enable so the first check comes 20 seconds
    /// later.
    /// </summary>
    private float _time;

    // 遠距離警告ダイアログの開閉管理フラグ。
    private bool _iOpenedMessageDialog;
    /// <summary>
    /// Set during UserInput when movement is blocked and cleared in every LateUpdate, so the dialog
    /// stays open only while blocking keeps happening each frame.
    /// </summary>
    private bool _thisFrameNeedsDialog;

    /// <summary>
    /// ユーザー入力を有効化する。
    /// </summary>
    public void SetEnable(bool enable)
    {
      // Acting only on state changes means a repeated SetEnable(true) adds neither a second
      // listener nor a second ActionDetector.
      if(enable && !_enabled)
      {
        GetComponent<HumanAiInput>().UserInputActivity.AddListener(UserInput);
        _time = Time.time;
        _safeFrames = 0;
        var go = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("ActionDetector"), transform);
        _actionDetector = go.GetComponent<ActionDetector>();
      }

      if(!enable && _enabled)
      {
        GetComponent<HumanAiInput>().UserInputActivity.RemoveListener(UserInput);
        GameObject.Destroy(_actionDetector.gameObject);
        _actionDetector = null;
      }

      _enabled = enable;
    }

    private void LateUpdate()
    {
      // Both caution dialogs are closed, not only the distance one opened here.
      if(_iOpenedMessageDialog && !_thisFrameNeedsDialog)
      {
        _iOpenedMessageDialog = false;
        if(VehicleCautionController.Instance.IsOpen()) { VehicleCautionController.Instance.Close(); }
        if(DistantCautionController.Instance.IsOpen()) { DistantCautionController.Instance.Close(); }
      }
      _thisFrameNeedsDialog = false;
    }

    private void UserInput(HumanBehavior behavior, HumanBrain brain, bool permitMovement)
    {
      if(!TimeManager.SystemTime.IsStopped && _enabled)
      {
        if(!TimeManager.InGameTime.IsStopped && !GameManager.Instance.IsUserControlLocked && !brain.Movement.IsAutoControlling() && permitMovement)
        {
          // With INPUT_SAFE_FRAMES at 3, the pre-increment makes the first and second callbacks
          // return early, and the third is the first one to act.
          if(++_safeFrames < INPUT_SAFE_FRAMES)
          {
            return;
          }

          bool startRun = false;
          var h = Input.GetAxis(INPUT_HUMAN_MOVE_HORIZONTAL);
          var v = Input.GetAxis(INPUT_HUMAN_MOVE_VERTICAL);
          if(CamController.Instance.Camera != null)
          {
            var camTransform = CamController.Instance.Camera.transform;
            // Flattening the camera's forward vector onto the ground plane keeps camera pitch from
            // shrinking forward speed or tilting the move direction.
            var forward = Vector3.ProjectOnPlane(camTransform.forward, new Vector3(0, 1, 0)).normalized;
            var dir = v * forward + h * camTransform.right;
            
            CharacterBrainBase brainOfMostDistant;
            float distance;
            brainOfMostDistant = Utils.GetMostDistantPc(brain, out distance);
            // The distance limit differs between dungeon maps and field maps.
            var threshold = FieldController.IsDungeon() ? Const.Get("TOO_FAR_AWAY_DUNGEON_THRESHOLD") : Const.Get("TOO_FAR_AWAY_FIELD_THRESHOLD");
            if(brainOfMostDistant != null && distance > threshold)
            {
              // 現在位置を起点にして、離れきってるPCから更に離れようとしてるかを判定
              var vectorToEntity = brainOfMostDistant.transform.position - this.transform.position;
              // vectorToEntity points from this human toward the far PC, so an angle above 90
              // degrees means the input has a component moving away from it.
              var angle = Utils.GetAngleOnPlane(dir, vectorToEntity);
              if(angle > 90f) // 離れようとしてる
              {
                // 一瞬だけ止める
                dir = Vector3.zero;
                _thisFrameNeedsDialog = true;
                _iOpenedMessageDialog = true;
                if(!DistantCautionController.Instance.IsOpen())
                {
                  DistantCautionController.Instance.Open();
                }
              }
            }

            behavior.Move(dir);

            // Equivalent to an absolute horizontal input above 0.5; for example, h = 0.6 gives
            // 0.36 and counts as running. Vertical input is not considered.
            if(h * h > 0.25f) { startRun = true; }
          }

          if(Time.time - _time > 20f)
          {
            _time = Time.time;
            
            // The check happens at most once per 20 seconds and passes with a probability of
            // 0.375.
            if(Random.value < (1f - 0.625f))
            {
              string voiceId = null;
              var humanBrain = brain.GetComponent<HumanBattleBrain>();
              if(!humanBrain.IsDead)
              {
                if(BattleManager.IsInWar)
                {
                  // 戦闘行動を起こしているときは、再生が被って不快に感じることがあるので、行動前と行動後に吐いている呼吸以外は再生させない。
                  if(humanBrain.IsInBattleActionSequence() == false)
                  {
                    voiceId = HumanBrain.Voice.V_part_breath;
                  }
                }
                else
                {
                  if(startRun)
                  {
                    voiceId = HumanBrain.Voice.V_part_running;
                  }
                  else
                  {
                    // For example, Hp 30 of HpMax 200 gives 15, below 20, so the heavier tired
                    // voice plays; 40 gives the lighter one; 50 or more plays nothing.
                    var hp = humanBrain.Hp * 100 / humanBrain.HpMax;
                    voiceId = (hp < 20) ? HumanBrain.Voice.V_part_running_tired_L
                            : ((hp < 50) ? HumanBrain.Voice.V_part_running_tired
                            : null);
                  }
                }

                if(voiceId != null)
                {
                  brain.PlayBattleVoice(voiceId);
                }
              }
            }
          }

          // In lock-on mode, a camera stick push beyond 0.2 on either axis switches to the
          // free-look camera, but not during a battle action sequence.
          if(CamController.Instance.GetCamMode() == CamController.CamMode.LOCKON
            && !brain.GetComponent<HumanBattleBrain>().IsInBattleActionSequence())
          {
            var xAxis = Input.GetAxis(INPUT_CAMERA_HORIZONTAL);
            var yAxis = Input.GetAxis(INPUT_CAMERA_VERTICAL);
            
            if(Mathf.Abs(xAxis) > 0.2f || Mathf.Abs(yAxis) > 0.2f)
            {
              CamController.Instance.ActivateFreeLookCamera(brain);
            }
          }
          if(Input.GetButtonDown("Camera Recenter"))
          {
            CamController.Instance.Recenter(false);
          }

          if(Input.GetButtonDown("Interact"))
          {
            // Returning here means no menu button is handled in the same callback as Interact.
            _actionDetector?.Action();
            return;
          }

          if(!BattleManager.IsInWar && !BattleManager.IsAnyoneActioning())
          {
            if(Input.GetButtonDown(MenuDefines.OpenMainMenuKeyName))
            {
              MainMenuRoot.Open();
              return;
            }
            if(Input.GetButtonDown(MenuDefines.OpenSystemMenuKeyName))
            {
              MenuRoot.Open(parent => UI.SystemMenu.SystemMenu.Open(parent), MenuDefines.OpenSystemMenuKeyName, "");
              return;
            }

            // ActionMenu is read only when RideMenu is not pressed. A RideMenu press in the "IB"
            // scene therefore does nothing and does not fall through to the action menu.
            if(Input.GetButtonDown("RideMenu"))
            {
              var locked = Core.Singleton<GameManager>.Instance.LastSceneName == "IB"; // IBの場合はメニューを開かない
              if(!locked)
              {
                MenuRoot.Open(parent => UI.BoardingMenu.Open(parent), null, "");
                return;
              }
            }
            else if(Input.GetButtonDown("ActionMenu"))
            {
              var isBannedCurrentMap = Singleton<MasterManager>.Instance.Map.Find(Singleton<MapJumpManager>.Instance.CurrentSceneName).IsActionMenuBanned;
              if(!isBannedCurrentMap)
              {
                brain.CallActionMenuInFree(brain.GetEntity());
                return;
              }
            }
          }
        }
        else if(!brain.Movement.IsAutoControlling())
        {
          // Reached when input is not permitted for movement (time stopped, control locked or
          // movement not permitted), so the human is stopped rather than left with its last
          // direction.
          behavior.Move(Vector3.zero);
        }
      }
    }
  }
}
