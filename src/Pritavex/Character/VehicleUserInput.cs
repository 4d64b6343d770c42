/*
 * Turns player buttons and axes into driving, menu and camera commands for a boarded vehicle.
 * SetEnable subscribes UserInput to VehicleAiInput's UserInputActivity callback and spawns an
 * ActionDetector ahead of the vehicle, and undoes both on disable. UserInput runs whenever
 * VehicleAiInput invokes that callback. Caution dialogs opened from UserInput set two flags, and
 * LateUpdate closes them on the first frame that no longer asks for them. Throttle is cut when the
 * entity can't run, or when it drives away from the farthest PC beyond a distance threshold.
 */
using System;
using Cinemachine;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Interact;
using Pritavex.Library;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.UI;
using Pritavex.UI.MainMenu;
using Pritavex.Map;

namespace Pritavex.Character
{
    public class VehicleUserInput : MonoBehaviour
    {
        private const string INPUT_VEHICLE_ACCEL = "Vehicle Accel";
        private const string INPUT_VEHICLE_BRAKE = "Vehicle Brake";
        private const string INPUT_VEHICLE_STEER = "Move Horizontal";
        private const string INPUT_CAMERA_HORIZONTAL = "Camera Horizontal";
        private const string INPUT_CAMERA_VERTICAL = "Camera Vertical";

        /// <summary>
        /// Number of UserInput calls before input is read. With 3, calls one and two return early
        /// and reading starts on the third.
        /// </summary>
        private const int INPUT_SAFE_FRAMES = 3;

        private ActionDetector _actionDetector;

        private int _safeFrames = 0;
        private bool _enabled = false;
        /// <summary>
        /// Start of the 20-second damaged-voice interval. It is reset on enable and pinned to the
        /// clock outside war.
        /// </summary>
        private float _time;
        private CommonDialog _commonDialog;

        /// <summary>
        /// Set when UserInput opens a caution dialog, so LateUpdate knows it may close one.
        /// _thisFrameNeedsDialog marks that a dialog was still wanted this frame.
        /// </summary>
        private bool _iOpenedMessageDialog;
        private bool _thisFrameNeedsDialog;

        public void SetEnable(bool enable)
        {
            // Acts only on a change of state, so enabling twice neither subscribes twice nor
            // spawns a second detector.
            if (enable && !_enabled)
            {
                {
                    VehicleAiInput behavior = GetComponent<VehicleAiInput>();
                    behavior.UserInputActivity = (UnityAction<VehicleBehavior, VehicleBrain, bool>) Delegate.Combine(
                        behavior.UserInputActivity, new UnityAction<VehicleBehavior, VehicleBrain, bool>(UserInput));

                    _time = Time.time;
                    _safeFrames = 0;
                }

                {
                    // Spawns the ActionDetector prefab as a child 4 units ahead, scaled 5 by 5 by
                    // 10.
                    GameObject go = Instantiate(Resources.Load<GameObject>("ActionDetector"), transform);
                    go.transform.localPosition = Vector3.forward * 4f;
                    go.transform.localScale = new Vector3(5f, 5f, 10f);
                    _actionDetector = go.GetComponent<ActionDetector>();
                }
            }

            if (!enable && _enabled)
            {
                {
                    VehicleAiInput behavior = GetComponent<VehicleAiInput>();
                    // Removing a freshly built delegate works because delegates with the same
                    // target and method compare equal.
                    behavior.UserInputActivity = (UnityAction<VehicleBehavior, VehicleBrain, bool>) Delegate.Remove(
                        behavior.UserInputActivity, new UnityAction<VehicleBehavior, VehicleBrain, bool>(UserInput));
                }
                Destroy(_actionDetector.gameObject);
            }

            _enabled = enable;
        }

        private void LateUpdate()
        {
            // A dialog opened here closes on the first LateUpdate after a frame in which no
            // UserInput call asked for it again.
            if (_iOpenedMessageDialog && !_thisFrameNeedsDialog)
            {
                _iOpenedMessageDialog = false;
                if (Singleton<VehicleCautionController>.Instance.IsOpen())
                {
                    Singleton<VehicleCautionController>.Instance.Close();
                }

                if (Singleton<DistantCautionController>.Instance.IsOpen())
                {
                    Singleton<DistantCautionController>.Instance.Close();
                }
            }

            _thisFrameNeedsDialog = false;
        }

        private void UserInput(VehicleBehavior behavior, VehicleBrain brain, bool pcIsBoarding)
        {
            // Returns before the counter moves, so time spent stopped doesn't use up the safe
            // frames.
            if (TimeManager.SystemTime.IsStopped ||
                !_enabled) //Previous frame that AIInput and UserInput are switched, move forward
            {
                return;
            }

            if (++_safeFrames < INPUT_SAFE_FRAMES)
            {
                return;
            }

            if (!Singleton<GameManager>.Instance.IsUserControlLocked && pcIsBoarding)
            {
                bool accel = Input.GetButton(INPUT_VEHICLE_ACCEL);
                bool brake = Input.GetButton(INPUT_VEHICLE_BRAKE);
                float h = Input.GetAxis(INPUT_VEHICLE_STEER);
                // Accel wins when both buttons are held: v is 1 for accel, -1 for brake alone, and
                // 0 otherwise.
                float v = accel ? 1 : brake ? -1 : 0;

                if (brain.GetEntity().IsRunnable())
                {
                    StopIfTooFarAway(brain, ref accel, ref brake, ref v); //Change variable accel,brake,v
                }
                else
                {
                    // An entity that can't run never moves, and the caution dialog opens only if
                    // the player tried to drive.
                    if (accel || brake)
                    {
                        _thisFrameNeedsDialog = true;

                        _iOpenedMessageDialog = true;
                        if (!Singleton<VehicleCautionController>.Instance.IsOpen())
                        {
                            Singleton<VehicleCautionController>.Instance.Open();
                        }
                    }

                    accel = false;
                    brake = false;
                    v = 0;
                }

                // The third argument is true only when both buttons survive the checks above.
                // StopIfTooFarAway ignores that case, so holding both passes through.
                brain.SetControl(h, v, accel && brake);

                // Outside battle the timer follows the clock, so the damaged voice check only
                // advances in war.
                _time = BattleManager.IsInWar ? _time : Time.time;
                // In war, once 20 seconds pass the timer resets and the voice plays with a 0.375
                // chance. That averages about 1.9 voices per 100 seconds of input.
                if (Time.time - _time > 20f)
                {
                    _time = Time.time;
                    if (UnityEngine.Random.value < 0.375f)
                    {
                        brain.PlayDamagedConditionVoice();
                    }
                }

                if (Input.GetButtonDown("Camera Recenter"))
                {
                    Singleton<CamController>.Instance.Recenter(false);
                }

                // Interact takes precedence. Menu keys are read only without it, outside war, when
                // nobody is actioning and no common dialog is held, in the order main, system,
                // ride, action.
                if (Input.GetButtonDown("Interact"))
                {
                    _actionDetector?.Action();
                }
                else if (!BattleManager.IsInWar && !BattleManager.IsAnyoneActioning() && !_commonDialog)
                {
                    if (Input.GetButtonDown(MenuDefines.OpenMainMenuKeyName))
                    {
                        MainMenuRoot.Open();
                    }
                    else if (Input.GetButtonDown(MenuDefines.OpenSystemMenuKeyName))
                    {
                        MenuRoot.Open((parent) => UI.SystemMenu.SystemMenu.Open(parent, null),
                            MenuDefines.OpenSystemMenuKeyName);
                    }
                    else if (Input.GetButtonDown("RideMenu"))
                    {
                        OpenBoardingMenu();
                    }
                    else if (Input.GetButtonDown("ActionMenu") && AimView.IsOpenable &&
                             !Singleton<MasterManager>.Instance.Map
                                 .Find(Singleton<MapJumpManager>.Instance.CurrentSceneName).IsActionMenuBanned)
                    {
                        brain.CallActionMenuInFree(brain.GetEntity().GetDriver());
                    }
                }
            }
            else
            {
                // Zero steering and throttle are sent on each call while the player isn't boarding
                // or control is locked.
                brain.SetControl(0, 0, false);
            }

            //Camera Control
            if (Singleton<CamController>.Instance.GetCamMode() == CamController.CamMode.LOCKON &&
                !brain.GetComponent<VehicleBattleBrain>().IsInBattleActionSequence())
            {
                float h = Input.GetAxis(INPUT_CAMERA_HORIZONTAL);
                float v = Input.GetAxis(INPUT_CAMERA_VERTICAL);
                if (Mathf.Abs(h) > 0.2f || Mathf.Abs(v) > 0.2f)
                {
                    Singleton<CamController>.Instance.ActivateFreeLookCamera(brain, null, false);
                }
            }
        }

        public void OpenBoardingMenu()
        {
            // Do not open in I.B.
            if (Singleton<GameManager>.Instance.LastSceneName != "IB")
            {
                MenuRoot.Open((parent) => BoardingMenu.Open(parent, null));
            }
        }

        /// <summary>
        /// Acts only when exactly one of accel and brake is held. Beyond the dungeon or field
        /// distance threshold to the farthest PC, it stops the vehicle if its travel direction
        /// points away from that PC.
        /// </summary>
        private bool StopIfTooFarAway(CharacterBrainBase brain, ref bool ac, ref bool br, ref float v)
        {
            bool stopped = false;
            if ((ac && !br) || (!ac && br))
            {
                CharacterBrainBase pc = Utils.GetMostDistantPc(brain, out float distance);
                float criteria = FieldController.IsDungeon(false)
                    ? Const.Get("TOO_FAR_AWAY_DUNGEON_THRESHOLD")
                    : Const.Get("TOO_FAR_AWAY_FIELD_THRESHOLD");

                if (pc != null && distance > criteria)
                {
                    Vector3 mostDistanceFromPcToAI =
                        pc.transform.position - this.transform.position; //[AI -> PC] = [PC] - [AI]
                    // Travel direction is forward for accel and backward for brake, and an angle
                    // over 90 to the PC means moving away. For example, reversing with that PC
                    // straight ahead is stopped, while driving toward it is not.
                    if (Utils.GetAngleOnPlane(this.transform.forward * (ac ? 1 : -1), mostDistanceFromPcToAI) > 90)
                    {
                        stopped = true;
                        ac = false;
                        br = false;
                        v = 0;

                        _thisFrameNeedsDialog = true; //ControlLock

                        _iOpenedMessageDialog = true; //Distant
                        if (!Singleton<DistantCautionController>.Instance.IsOpen())
                        {
                            Singleton<DistantCautionController>.Instance.Open();
                        }
                    }
                }
            }

            return stopped;
        }
    }
}
