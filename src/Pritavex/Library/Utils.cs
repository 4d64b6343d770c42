/*
 * Static helpers used across gameplay code: horizontal angle and distance math that ignores height
 * and subtracts character radii, random strings and position noise, recursive particle and layer
 * changes over a transform hierarchy, base-26 letter codes, coroutine runners, attack-range
 * projector setup, spawn-point searches and vehicle attack totals. Async hosts each coroutine on a
 * new GameObject and records it in s_operators, so StopAllAsyncOperations can stop and destroy
 * them together. The two FindSafePosition methods walk outward in rings around a center and test
 * candidate points against the NavMesh, physics layers and other vehicles or characters, keeping
 * the first point that passes. GetTotalAttackFromVehicleEntity adds GetTotalAttack to
 * GetSecretAim, and GetSecretAim recomputes GetTotalAttack to take a skill percentage of it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Pritavex.Library
{
    public static class Utils
    {
        /// <summary>
        /// Shared generator for GetRandomString, created once when the class is first used; it is
        /// separate from the UnityEngine.Random used by the other helpers.
        /// </summary>
        private static System.Random random = new System.Random();
        /// <summary>
        /// Alphabet for GetRandomString: ten digits plus lower- and upper-case letters, 62
        /// characters, each equally likely at every position.
        /// </summary>
        private static readonly string passwordChars =
            "0123456789" +
            "abcdefghijklmnopqrstuvwxyz" +
            "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Each axis of the returned world-space offset is uniform within its own bound, so h=1,
        /// v=0, d=1 gives a random point in a 2x2 horizontal square with no height change.
        /// </summary>
        public static Vector3 MakePositionNoise(float h, float v, float d)
        {
            return Vector3.right * Random.Range(-h, h) +
                   Vector3.up * Random.Range(-v, v) +
                   Vector3.forward * Random.Range(-d, d);
        }

        /// <summary>
        /// Both vectors are flattened on local copies, since Vector3 is a struct, and the unsigned
        /// angle takes its sign from the cross product's y. With v1 = forward and v2 = right the
        /// cross is up, so the result is +90; with v2 = left it is -90.
        /// </summary>
        public static float GetSignedAngleOnPlane(Vector3 v1, Vector3 v2)
        {
            v1.Set(v1.x, 0.0f, v1.z);
            v2.Set(v2.x, 0.0f, v2.z);
            Vector3 cross = Vector3.Cross(v1, v2);
            return Vector3.Angle(v1, v2) * (cross.y < 0.0 ? -1 : 1);
        }

        /// <summary>
        /// Unsigned horizontal angle in degrees, from 0 to 180; y is zeroed on local copies, so the
        /// caller's vectors are untouched.
        /// </summary>
        public static float GetAngleOnPlane(Vector3 v1, Vector3 v2)
        {
            v1.y = 0.0f;
            v2.y = 0.0f;
            return Vector3.Angle(v1, v2);
        }

        /// <summary>
        /// Smallest difference between two headings in degrees. Both are first wrapped into
        /// [0,360), so d1=350 and d2=10 give a gap of 340, which is over 180 and becomes 20; d1=-30
        /// wraps to 330.
        /// </summary>
        public static float GetAngleOnPlane(float d1, float d2)
        {
            float wrapped1 = Mathf.Repeat(d1, 360f);
            float wrapped2 = Mathf.Repeat(d2, 360f);
            float gap = Mathf.Abs(wrapped1 - wrapped2);
            if (gap > 180.0)
                return 360f - gap;
            return gap;
        }

        /// <summary>
        /// Each character is picked independently from passwordChars; a length of 0 gives an empty
        /// string, and a negative length makes the StringBuilder constructor throw.
        /// </summary>
        public static string GetRandomString(int length)
        {
            StringBuilder stringBuilder = new StringBuilder(length);
            for (int index = 0; index < length; ++index)
            {
                int index1 = random.Next(passwordChars.Length);
                char chr = passwordChars[index1];
                stringBuilder.Append(chr);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Walks the hierarchy depth-first, children before the parent, and turns off looping on
        /// every ParticleSystem it finds, so each finishes its current cycle instead of restarting;
        /// transforms without one are passed over.
        /// </summary>
        public static void StopParticleLoop(Transform p)
        {
            foreach (Transform p1 in p)
                StopParticleLoop(p1);
            ParticleSystem component = p.GetComponent<ParticleSystem>();
            if (component != null)
                component.loop = false;
        }

        /// <summary>
        /// Multipliers GenerateAttackAreaEffect applies to the range values: EDGE to the cone angle
        /// and belt width, ORTHOGRAPHIC to projector sizes and the belt length.
        /// </summary>
        private const float EDGE_FALLOFF_COLLECTOR = 1.0847458f;
        private const float ORTHOGRAPHIC_SIZE_COLLECTOR = 1.1327434f;

        /// <summary>
        /// Takes the vector between the two transforms and defers to the overload below, which
        /// ignores the height difference.
        /// </summary>
        public static float GetCharaToCharaDistance(CharacterBrainBase chara1, CharacterBrainBase chara2)
        {
            Vector3 vector = chara2.transform.position - chara1.transform.position;
            return GetCharaToCharaDistance(chara1, chara2, vector);
        }

        /// <summary>
        /// Gap between the two characters' edges on the horizontal plane: the flattened length
        /// minus both radii. Positions 5 apart horizontally with radii 1 and 0.5 give 3.5;
        /// overlapping characters give a negative value.
        /// </summary>
        public static float GetCharaToCharaDistance(CharacterBrainBase chara1, CharacterBrainBase chara2,
            Vector3 vector)
        {
            vector.y = 0.0f;
            return vector.magnitude - (chara1.Radius + chara2.Radius);
        }

        /// <summary>
        /// The offset is projected onto the ground plane before the character's radius is
        /// subtracted, so a point inside that radius gives a negative distance.
        /// </summary>
        public static float GetPositionToCharaDistance(Vector3 position, CharacterBrainBase chara)
        {
            if (chara == null)
                throw new ArgumentNullException(
                    string.Format("chara='{0}'",
                        chara != null ? chara.gameObject.name : "(null)"));
            return Vector3.ProjectOnPlane(position - chara.transform.position, Vector3.up).magnitude - chara.Radius;
        }

        /// <summary>
        /// Extension that runs the IEnumerator as a coroutine on a newly created GameObject holding
        /// an AsyncOperator, so the coroutine does not depend on the caller's object. The operator
        /// is added to s_operators before it starts, so StopAllAsyncOperations can reach it; the
        /// returned operator can also be cancelled on its own.
        /// </summary>
        public static AsyncOperator Async(this IEnumerator action, bool stopOnMapJump = true,
            UnityAction callback = null, string comment = "")
        {
            AsyncOperator asyncOperator = new GameObject().AddComponent<AsyncOperator>();
            s_operators.Add(asyncOperator);
            asyncOperator.StartCoroutine(asyncOperator.Coroutine(action,
                () =>
                {
                    // Runs after the action completes. Only when a callback was given does it drop
                    // the operator from s_operators and invoke the callback; any exception the
                    // callback throws is caught here and does not reach the coroutine.
                    if (callback != null)
                    {
                        try
                        {
                            s_operators.Remove(asyncOperator);
                            callback();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }));
            return asyncOperator;
        }

        /// <summary>
        /// Entries whose GameObject Unity has already destroyed compare equal to null and are
        /// skipped; the list is emptied afterwards, so later Async calls start from an empty
        /// registry.
        /// </summary>
        public static void StopAllAsyncOperations()
        {
            for (int index = 0; index < s_operators.Count; ++index)
            {
                if (!(s_operators[index] == null))
                {
                    s_operators[index].StopAllCoroutines();
                    UnityEngine.Object.Destroy(s_operators[index].gameObject);
                }
            }

            s_operators.Clear();
        }

        /// <summary>
        /// Registry of started operators for StopAllAsyncOperations; the capacity of 100 only
        /// presizes the list.
        /// </summary>
        private static System.Collections.Generic.List<AsyncOperator> s_operators =
            new System.Collections.Generic.List<AsyncOperator>(100);

        /// <summary>
        /// Component that hosts one coroutine; its GameObject is destroyed when the coroutine ends
        /// or is cancelled.
        /// </summary>
        public class AsyncOperator : MonoBehaviour
        {
            /// <summary>
            /// Yielding the nested IEnumerator makes Unity run it to completion before the next
            /// line; the callback runs next, and then the host GameObject is destroyed.
            /// </summary>
            internal IEnumerator Coroutine(IEnumerator action, UnityAction callback)
            {
                yield return action;
                callback?.Invoke();
                Destroy(gameObject);
            }

            /// <summary>
            /// Stops the coroutine before it completes, so the completion callback never runs. The
            /// entry stays in s_operators as a destroyed object until StopAllAsyncOperations clears
            /// it.
            /// </summary>
            public void Cancel()
            {
                StopAllCoroutines();
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// GameObject front end: both objects must carry a CharacterBrainBase subclass, otherwise
        /// an InvalidOperationException names the object that lacks it.
        /// </summary>
        public static float GetCharaToCharaDistance(GameObject chara1, GameObject chara2)
        {
            CharacterBrainBase component1 = chara1.GetComponent<CharacterBrainBase>();
            if (component1 == null)
                throw new InvalidOperationException(
                    string.Format(
                        "Argument 'chara1' must have CharacterBrainBase sub-class component. chara1='{0}'",
                        chara1.gameObject.name));
            CharacterBrainBase component2 = chara2.GetComponent<CharacterBrainBase>();
            if (component2 == null)
                throw new InvalidOperationException(
                    string.Format(
                        "Argument 'chara2' must have CharacterBrainBase sub-class component. chara2='{0}'",
                        chara2.gameObject.name));
            return GetCharaToCharaDistance(component1, component2);
        }

        /// <summary>
        /// Resolves the CharacterBrainBase component and then keeps the same contract as that
        /// overload; a missing component throws InvalidOperationException.
        /// </summary>
        public static float GetPositionToCharaDistance(Vector3 position, GameObject chara)
        {
            if (chara == null)
                throw new ArgumentNullException(
                    string.Format("chara='{0}'",
                        chara != null ? chara.gameObject.name : "(null)"));
            CharacterBrainBase component = chara.GetComponent<CharacterBrainBase>();
            if (component == null)
                throw new InvalidOperationException(
                    string.Format(
                        "Argument 'chara' must have CharacterBrainBase sub-class component. chara='{0}'",
                        chara.gameObject.name));
            return GetPositionToCharaDistance(position, component);
        }

        /// <summary>
        /// True when pos lies too close to any other active battle character. The squared 3D
        /// distance to each one is compared with the squared sum of both radii, which avoids a
        /// square root: radii 0.5 and 0.5 at a distance of 0.9 give 0.81 &lt; 1, an overlap.
        /// </summary>
        public static bool IsOverlapped(CharacterBrainBase center, Vector3 pos)
        {
            try
            {
                // center's own battle brain, excluded below so a character never overlaps itself.
                BattleBrainBase ignoreBase = center.GetComponent<BattleBrainBase>();
                // Iterates a snapshot array, so the loop is unaffected if BattleBrainBase.All
                // changes during it.
                foreach (BattleBrainBase battleBrainBase in BattleBrainBase.All.ToArray<BattleBrainBase>())
                {
                    if (!(battleBrainBase == null) && !(ignoreBase == battleBrainBase) &&
                        battleBrainBase.gameObject.activeInHierarchy)
                    {
                        float sqrMagnitude = (battleBrainBase.transform.position - pos).sqrMagnitude;
                        float radius = center.Radius;
                        float otherRadius = battleBrainBase.GetComponent<CharacterBrainBase>().Radius;
                        float minDistance = radius + otherRadius;
                        if ((double) sqrMagnitude < (double) minDistance * (double) minDistance)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Reached when no character overlaps, or when anything inside the loop throws, because
            // the catch discards the exception.
            return false;
        }

        /// <summary>
        /// Picks a ground projector for the weapon's range shape and sizes it from the weapon data
        /// and the attacker's radius. It then parents the projector to the character at the range's
        /// center, faces it toward the other character, cancels the inherited scale and drops it to
        /// the ground. SINGLE returns null, null arguments throw ArgumentNullException and an
        /// unknown shape throws NotImplementedException.
        /// </summary>
        public static GameObject GenerateAttackAreaEffect(IAttackRangeParam weaponData, BattleBrainBase attacker,
            BattleBrainBase target)
        {
            if (weaponData == null)
            {
                throw new ArgumentNullException("'weaponData' must not null.");
            }

            if (attacker == null)
            {
                throw new ArgumentNullException("'attacker' must not null.");
            }

            if (target == null)
            {
                throw new ArgumentNullException("'target' must not null.");
            }

            GameObject gameObject = null;
            // Sector and belt ranges start at the attacker's edge, so its radius is added to
            // RangeDistance below.
            var charRadius = attacker.GetComponent<CharacterBrainBase>().Radius;
            //遠隔攻撃タイプ毎に攻撃範囲エリア表示を作成
            switch (weaponData.RangeShapeType)
            {
                // WHOLE_AREA shares the circle projector. Its size comes from RangeSize, and the
                // material's _Angle is set to 360, a full turn.
                case RangeShapeType.WHOLE_AREA:
                case RangeShapeType.CIRCLE_AREA:
                    gameObject = GameManager.Instance.GetAttackRangeCircle();
                    Projector componentInChildren1 = gameObject.GetComponentInChildren<Projector>();
                    componentInChildren1.orthographicSize = weaponData.RangeSize * ORTHOGRAPHIC_SIZE_COLLECTOR;
                    componentInChildren1.material.SetFloat("_Angle", 360f);
                    break;
                // Cone: the size covers RangeDistance plus the attacker's radius, and the scaled
                // RangeSize becomes _Angle. With RangeDistance 10 and radius 1, orthographicSize
                // is 11 times ORTHOGRAPHIC_SIZE_COLLECTOR.
                case RangeShapeType.SECTOR_AREA:
                    gameObject = GameManager.Instance.GetAttackRangeCone();
                    Projector componentInChildren2 = gameObject.GetComponentInChildren<Projector>();
                    //コーン型は円周情報を使用する
                    componentInChildren2.orthographicSize = (weaponData.RangeDistance + charRadius) * ORTHOGRAPHIC_SIZE_COLLECTOR;
                    componentInChildren2.material.SetFloat("_Angle", weaponData.RangeSize * EDGE_FALLOFF_COLLECTOR);
                    break;
                // Belt: the length goes into farClipPlane, taken from RangeDistance plus the
                // attacker's radius. orthographicSize is a half-extent, so it takes half of
                // RangeSize.
                case RangeShapeType.BELTLIKE_AREA:
                    gameObject = GameManager.Instance.GetAttackRangeLine();
                    Projector componentInChildren3 = gameObject.GetComponentInChildren<Projector>();
                    componentInChildren3.farClipPlane = (weaponData.RangeDistance + charRadius) * ORTHOGRAPHIC_SIZE_COLLECTOR;
                    componentInChildren3.orthographicSize = weaponData.RangeSize * 0.5f * EDGE_FALLOFF_COLLECTOR;
                    break;
                case RangeShapeType.SINGLE:
                    gameObject = null;
                    break;
                default:
                    throw new NotImplementedException(
                        string.Format("Unknown RangeShapeType '{0}'", weaponData.RangeShapeType));
            }

            // Placement happens only when a projector was created, which excludes SINGLE.
            if (gameObject != null)
            {
                BattleBrainBase center;
                BattleBrainBase from;
                // A circle is centered on the target and turned toward the attacker; every other
                // shape starts at the attacker and points at the target.
                if (weaponData.RangeShapeType == RangeShapeType.CIRCLE_AREA)
                {
	                center = target;
	                from = attacker;
                }
                else
                {
	                center = attacker;
	                from = target;
                }
                
                // Parenting makes the area follow center; zeroing the local position and rotation
                // puts it exactly on center before it is turned.
                gameObject.transform.SetParent(center.transform);
                gameObject.transform.localPosition = Vector3.zero;
                gameObject.transform.localRotation = Quaternion.identity;
                //LookAtは上方向を指定しないと倒れることが有るので注意。
                gameObject.transform.LookAt(from.transform, Vector3.up);

                //作成地点の大きさを攻撃範囲エリアにも反映する
                float scaleX = center.transform.lossyScale.x;
                float scaleY = center.transform.lossyScale.y;
                float scaleZ = center.transform.lossyScale.z;
                try
                {
                    // Local scale is the reciprocal of center's world scale, so the area keeps its
                    // designed world size: a character scaled by 2 gives a local scale of 0.5, a
                    // product of 1.
                    gameObject.transform.localScale = new Vector3(1f / scaleX, 1f / scaleY, 1f / scaleZ);
                }
                catch (DivideByZeroException ex)
                {
                }

                RaycastHit hitInfo;
                float groundY;
                // Ground height under center, from a ray that starts one unit above it and reaches
                // 100 units down onto field collision; with no hit, the attacker's height is used.
                if (Physics.Raycast(new Ray(center.transform.position + Vector3.up, Vector3.down), out hitInfo, 100f,
                        LayerMask.GetMask(Const.FIELD_COLLISION)))
                    groundY = hitInfo.point.y;
                else
                    groundY = attacker.transform.position.y;

                // Only y changes, so the area sits on the ground while keeping the horizontal
                // position set by parenting.
                Vector3 position = gameObject.transform.position;
                position.y = groundY;
                gameObject.transform.position = position;
            }

            return gameObject;
        }

        /// <summary>
        /// Column-style letter codes with A for 0. value % 26 gives the last letter, and the rest,
        /// shifted down by one, is converted recursively. 25 gives Z; 26 gives (26-0)/26-1 = 0,
        /// which is "A", followed by "A" for "AA"; 27 gives "AB".
        /// </summary>
        public static string ToBase26(int value)
        {
            int digit = value % 26;
            string letter = ((char) (65 + digit)).ToString();
            if (value != digit)
                return ToBase26((value - digit) / 26 - 1) + letter;
            return letter;
        }

        /// <summary>
        /// Reads the string as plain positional base 26 with A=0 and the last letter least
        /// significant: "BA" gives 0*1 + 1*26 = 26. Characters outside A-Z give digits outside 0-25
        /// without any error.
        /// </summary>
        public static int ParseBase26(string base26)
        {
            int value = 0;
            char[] reversed = base26.Reverse().ToArray<char>();
            for (int index = 0; index < reversed.Length; ++index)
            {
                int digit = reversed[index] - 65;
                value += digit * (int) Mathf.Pow(26f, index);
            }

            return value;
        }

        /// <summary>
        /// Recursion runs before the exclude check, so a transform whose current layer is in
        /// excludes keeps that layer while its children are still changed.
        /// </summary>
        public static void SetLayer(Transform p, int layer, params int[] excludes)
        {
            foreach (Transform p1 in p)
                SetLayer(p1, layer, excludes);
            if (excludes != null)
            {
                for (int index = 0; index < excludes.Length; ++index)
                {
                    if (excludes[index] == p.gameObject.layer)
                        return;
                }
            }

            p.gameObject.layer = layer;
        }

        /// <summary>
        /// Searches outward from center for a spot to place a vehicle. On success it returns true
        /// with the pose VehicleBehavior.BoxCast produced; otherwise it returns false with the
        /// ground-snapped center and a yaw of forward degrees. radiusStep must be positive, or a
        /// search with no find never reaches the 100 limit.
        /// </summary>
        public static bool FindSafePositionForVehicle(out Vector3 resultPosition, out Quaternion resultRotation,
            Vector3 center,
            float forward, float radiusStart = 5f, float radiusStep = 1f, float targetAngle = 0.0f)
        {
            bool found = false;
            Vector3? foundPosition = new Vector3?();
            Quaternion? foundRotation = new Quaternion?();
            RaycastHit hitInfo;
            // center snaps to the ground only if field collision lies within 5 units below a point
            // one unit above it; otherwise the given center is kept.
            if (Physics.Raycast(center + Vector3.up, Vector3.down, out hitInfo, 5f,
                    LayerMask.GetMask(Const.FIELD_COLLISION)))
                center = hitInfo.point;
            float radius = radiusStart;
            float angle = targetAngle;
            float angleStep;
            do
            {
                // Longest path accepted from the sampled point to the placed position: twice the
                // radius, with the radius treated as at least 1. Radius 0.5 allows 2, and radius 6
                // allows 12.
                float pathLimit = ((double) radius < 1.0 ? 1f : radius) * 2f;
                // sin drives x and cos drives z, so angle 0 points along +z and angle 90 along +x.
                float f = angle * ((float) Math.PI / 180f);
                float offsetX = Mathf.Sin(f) * radius;
                float offsetZ = Mathf.Cos(f) * radius;
                NavMeshHit hit;
                // Samples the NavMesh within 10 units of a point 5 units above the candidate, so a
                // candidate on uneven ground still finds nearby walkable surface.
                if (NavMesh.SamplePosition(center + new Vector3(offsetX, 5f, offsetZ), out hit, 10f,
                        NavMesh.AllAreas))
                {
                    bool crowded = false;
                    // The candidate is refused if any vehicle not in the HIDING AI state stands
                    // within 7 units of it horizontally.
                    foreach (VehicleBrain vehicleGameObject in GameManager.Instance.VehicleGameObjects)
                    {
                        if (!(vehicleGameObject == null) && vehicleGameObject.GetComponent<VehicleAiInput>().AiState !=
                            VehicleAiInput.State.HIDING &&
                            Vector3.ProjectOnPlane(vehicleGameObject.transform.position - hit.position, Vector3.up)
                                .magnitude < 7.0)
                        {
                            crowded = true;
                            break;
                        }
                    }

                    Vector3 placedPosition;
                    Quaternion placedRotation;
                    // BoxCast supplies the final position and rotation, and its bool result
                    // decides whether the candidate can be used at all.
                    if (!crowded && VehicleBehavior.BoxCast(hit.position, forward, out placedPosition,
                            out placedRotation))
                    {
                        NavMeshPath navMeshPath = new NavMeshPath();
                        // The path must be complete, and each of its segments is also raycast one
                        // unit up against WHEEL_STOP. Any hit sets the length to float.MaxValue,
                        // so that candidate fails the limit.
                        if (NavMesh.CalculatePath(hit.position, placedPosition, NavMesh.AllAreas, navMeshPath) &&
                            navMeshPath.status == NavMeshPathStatus.PathComplete)
                        {
                            float pathLength = 0.0f;
                            Vector3 from = hit.position;
                            int index = 0;
                            while (index < navMeshPath.corners.Length)
                            {
                                Vector3 corner = navMeshPath.corners[index];
                                float maxDistance = Vector3.Distance(from, corner);
                                pathLength += maxDistance;
                                RaycastHit raycastHit;
                                if (Physics.Raycast(from + Vector3.up, corner - from, out raycastHit,
                                        maxDistance,
                                        LayerMask.GetMask(Const.WHEEL_STOP)))
                                {
                                    pathLength = float.MaxValue;
                                    break;
                                }
                                else
                                    from = corner;

                                ++index;
                            }

                            // Accepting a candidate breaks out of the do-loop, so later rings are
                            // never examined.
                            if ((double) pathLength <= pathLimit)
                            {
                                found = true;
                                foundPosition = placedPosition;
                                foundRotation = placedRotation;
                                break;
                            }
                        }
                    }
                }

                // Angular step: 360 when the radius is 0, one sample per ring; 16 degrees below
                // radius 13; beyond that, a step that spaces samples about 5 units apart along the
                // ring. Radius 20 has a circumference of 125.7, which gives 25.1 samples and a
                // step of about 14.3 degrees.
                angleStep = radius != 0.0
                    ? (double) radius >= 13.0 ? 360f / ((float) (2.0 * radius * Math.PI / 5.0)) : 16f
                    : 360f;
                angle += angleStep;
                // After a full turn from targetAngle, the angle is wrapped into [0,360) and the
                // ring grows by radiusStep.
                if ((double) angle - (double) targetAngle - 360.0 >= 0.0)
                {
                    angle = Mathf.Repeat(angle - 360f, 360f);
                    radius += radiusStep;
                }
            } while ((double) radius <= 100.0);

            // Both nullables are set together on success, so either one missing means no candidate
            // passed.
            if (!foundPosition.HasValue || !foundRotation.HasValue)
            {
                resultPosition = center;
                resultRotation = Quaternion.Euler(0.0f, forward, 0.0f);
            }
            else
            {
                resultPosition = foundPosition.Value;
                resultRotation = foundRotation.Value;
            }

            return found;
        }

        /// <summary>
        /// Finds a reachable spot for a character around center. It samples rings from radiusStart
        /// to radiusMax every degreeRange degrees, starting at degree, or at a random heading when
        /// degree is NaN. A point wins if its NavMesh path from center is no longer than
        /// maxPathLength (twice the ring radius by default) and IsOverlapped finds no one there.
        /// Unless strict, the shortest over-length reachable point serves as a fallback, and
        /// center's own position is returned when nothing qualifies.
        /// </summary>
        public static Vector3 FindSafePositionForHuman(CharacterBrainBase center, float radiusStart = 5f,
            float distanceError = 1f, float radiusMax = 15f, float maxPathLength = float.NaN,
            float degree = float.NaN, float degreeRange = 30f, bool strict = false)
        {
            // Local aliases only. The defaults (start 5, step 1, max 15, range 30) give 11 rings
            // of 12 samples, at most 132 candidates.
            float radiusStep = distanceError, pathLengthLimit = maxPathLength, targetAngle = degree, angleStep = degreeRange;
            Vector3? foundPosition = new Vector3?();
            Vector3? fallbackPosition = new Vector3?();
            float fallbackLength = float.MaxValue;
            if (float.IsNaN(targetAngle))
                targetAngle = Random.Range(0.0f, 360f);
            float radius = radiusStart;
            float angle = targetAngle;
            do
            {
                float pathLimit = float.IsNaN(pathLengthLimit) ? radius * 2f : pathLengthLimit;
                float f = angle * ((float) Math.PI / 180f);
                float offsetX = Mathf.Sin(f) * radius;
                float offsetZ = Mathf.Cos(f) * radius;
                Vector3 origin = center.transform.position + new Vector3(offsetX, 3f, offsetZ);
                RaycastHit hitInfo;
                NavMeshHit hit;
                // Casts from 3 units above the ring point down 10 units onto field or character
                // colliders, then snaps within 0.5 to the NavMesh; if either step fails, the
                // candidate is skipped.
                if (Physics.Raycast(origin, Vector3.down, out hitInfo, 10f,
                        LayerMask.GetMask(Const.FIELD_COLLISION, "Characters")) &&
                    NavMesh.SamplePosition(hitInfo.point, out hit, 0.5f, NavMesh.AllAreas))
                {
                    NavMeshPath navMeshPath = new NavMeshPath();
                    if (NavMesh.CalculatePath(center.transform.position, hit.position, NavMesh.AllAreas, navMeshPath) &&
                        navMeshPath.status == NavMeshPathStatus.PathComplete)
                    {
                        // Path length is the sum of straight segments from center's position
                        // through each corner in turn.
                        float pathLength = 0.0f;
                        Vector3 from = center.transform.position;
                        for (int index = 0; index < navMeshPath.corners.Length; ++index)
                        {
                            Vector3 corner = navMeshPath.corners[index];
                            pathLength += Vector3.Distance(from, corner);
                            from = corner;
                        }

                        // A point within the limit that overlaps someone is dropped outright and
                        // is not kept as a fallback.
                        if ((double) pathLength <= pathLimit)
                        {
                            if (!IsOverlapped(center, hit.position))
                            {
                                foundPosition = hit.position;
                                break;
                            }
                        }
                        else if ((double) pathLength < (double) fallbackLength)
                        {
                            // Only paths over the limit compete as the fallback, and the shortest
                            // of them wins.
                            fallbackLength = pathLength;
                            fallbackPosition = hit.position;
                        }
                    }
                }

                // Subtracting 360 after each full turn keeps every ring aligned with the starting
                // heading.
                angle += angleStep;
                if ((double) angle - (double) targetAngle - 360.0 >= 0.0)
                {
                    angle -= 360f;
                    radius += radiusStep;
                }
            } while ((double) radius <= (double) radiusMax);

            // strict discards the fallback, so only points within the limit and free of overlap
            // are returned.
            if (!foundPosition.HasValue && !strict && fallbackPosition.HasValue)
                foundPosition = fallbackPosition;
            return foundPosition.HasValue ? foundPosition.Value : center.transform.position;
        }

        /// <summary>
        /// Returns an exit point where a character can stand beside the vehicle, with its NavMesh
        /// position in position, or null with the vehicle's own position when no exit qualifies.
        /// Throws ArgumentException for an empty id or for a vehicle whose last scene is not the
        /// current one.
        /// </summary>
        public static Transform FindVehicleSidePosition(string vehicleId, out Vector3 position)
        {
            Transform transform = null;
            if (string.IsNullOrEmpty(vehicleId))
                throw new ArgumentException("'vehicleId' must not null or empty.");
            VehicleEntity vehicleEntity = GameManager.Instance.GetVehicleEntity(vehicleId, false);
            if (vehicleEntity.LastSceneName != MapJumpManager.Instance.CurrentSceneName)
                throw new ArgumentException(string.Format("'{0}' is not in this scene. LastSceneName:'{1}'", vehicleId,
                    vehicleEntity.LastSceneName));
            VehicleBrain vehicle = GameManager.Instance.FindVehicleGameObject(vehicleEntity);
            // ReSharper disable once Unity.UnknownTag
            Transform exitPoints = LocatorFinder.Find(vehicle.gameObject, "__EXIT_POINTS", true);
            position = vehicle.transform.position;
            foreach (Transform transform1 in exitPoints)
            {
                // An exit qualifies when NavMesh lies within 1 unit of it and a ray from one unit
                // above the vehicle to one unit above the exit hits no wheel-stop, bullet or wall
                // collision. Later qualifying children overwrite earlier ones, so the last one
                // wins.
                Vector3 vector3 = vehicle.transform.position + Vector3.up;
                Vector3 end = transform1.position + Vector3.up - vector3;
                NavMeshHit hit;
                RaycastHit raycastHit;
                if (NavMesh.SamplePosition(transform1.position, out hit, 1f, NavMesh.AllAreas) &&
                    !Physics.Raycast(vector3, end, out raycastHit, end.magnitude,
                        LayerMask.GetMask(Const.WHEEL_STOP, Const.BULLET_COLLISION, Const.WALL_COLLISION)))
                {
                    transform = transform1;
                    position = hit.position;
                }
            }

            return transform;
        }

        /// <summary>
        /// Fetches the parts once and passes them to both calculations, so the result is the base
        /// attack plus the SECRET_AIM bonus computed on that same base.
        /// </summary>
        public static int GetTotalAttackFromVehicleEntity(VehicleEntity vehicleEntity)
        {
            var weapons = vehicleEntity.GetAllWeapons();
            var engines = vehicleEntity.GetAllEngines();
            var chips = vehicleEntity.GetAllTraitChip();
            return GetTotalAttack(vehicleEntity,weapons,engines,chips) +GetSecretAim(vehicleEntity,weapons,engines,chips);
        }
        /// <summary>
        /// For each weapon, adds its floored Attack plus one floored percentage bonus per matching
        /// trait chip, using the chip's Params[0] as the percentage. A weapon with Attack 37.5 and
        /// one chip of 20 gives 37 + floor(7.5) = 44. Null weapons and null chips are skipped, and
        /// weapon types other than the three listed add nothing.
        /// </summary>
        public static int GetTotalAttack(VehicleEntity vehicleEntity, System.Collections.Generic.List<Item.ItemVehicleWeaponEntity> weapons,
	        System.Collections.Generic.IReadOnlyList<Item.ItemVehicleEngineEntity> engines,
	        System.Collections.Generic.IReadOnlyList<Item.ItemVehicleTraitChipEntity> chips)
        {
            var ret = 0;
            // Deferred LINQ queries, re-evaluated each time a weapon enumerates them.
            System.Collections.Generic.IEnumerable<Item.ItemVehicleTraitChipEntity>
                cannonChips = chips.Where((traitChip) =>
                {
                    return traitChip != null && traitChip.MasterData.ProcessType ==
                        Master.ProcessType.CANNON_SUPPORT;
                }),
                machineGunChips = chips.Where((traitChip) =>
                {
                    return traitChip != null && traitChip.MasterData.ProcessType ==
                        Master.ProcessType.VULCAN_SUPPORT;
                }),
                seChips = chips.Where((traitChip) =>
                {
                    return traitChip != null && traitChip.MasterData.ProcessType ==
                        Master.ProcessType.SE_SUPPORT;
                });
            foreach (var weapon in weapons)
            {
                if (weapon == null) continue;
                var tmpAttack = 0;
                switch (weapon.MasterData.Type)
                {
                    case Master.MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                        if (cannonChips != null)
                        {
                            tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack);
                            foreach (var traitChip in cannonChips)
                            {
                                //小数切り捨て
                                tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack *
                                                                           (traitChip.MasterData.Params[0] / 100f));
                            }
                        }
                        else
                        {
                            tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack);
                        }
                        break;
                    case Master.MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                        if (machineGunChips != null)
                        {
                            tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack);
                            foreach (var traitChip in machineGunChips)
                            {
                                //小数切り捨て
                                tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack *
                                                                           (traitChip.MasterData.Params[0] / 100f));
                            }
                        }
                        else
                        {
                            tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack);
                        }
                        break;
                    case Master.MmItemVehicleWeapon.VehicleWeaponType.SE:
                        if (seChips != null)
                        {
                            tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack);
                            foreach (var traitChip in seChips)
                            {
                                //小数切り捨て
                                tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack *
                                                                           (traitChip.MasterData.Params[0] / 100f));
                            }
                        }
                        else
                        {
                            tmpAttack += UnityEngine.Mathf.FloorToInt(weapon.Attack);
                        }
                        break;
                }
                ret += tmpAttack;
            }

            // Each weapon with this item id adds the configured percentage again, so two such
            // weapons double it.
            var percent = 0f;
            foreach (var weapon in weapons)
            {
                if (weapon?.ItemId == "VWID_S_MAIN_CANNON_SUPPORT")
                    percent += Const.Get("MAIN_CANNON_SUPPORT_ENHANCEMENT");
            }

            // Floored percentage bonus on the summed total: a total of 44 with percent 10 gives
            // floor(4.4) = 4, for a result of 48.
            var tmpDamage = UnityEngine.Mathf.FloorToInt(ret * percent / 100);
            ret += tmpDamage;
	        return ret;
        }

        /// <summary>
        /// Bonus from the owner's learned SECRET_AIM skill: GetTotalAttack is recomputed and the
        /// skill parameter's percentage of it is rounded up, so 44 with a parameter of 10 gives
        /// ceil(4.4) = 5. Returns zero when the vehicle has no owner or the skill is not learned.
        /// </summary>
        public static int GetSecretAim(VehicleEntity vehicleEntity, System.Collections.Generic.List<Item.ItemVehicleWeaponEntity> weapons,
	        System.Collections.Generic.IReadOnlyList<Item.ItemVehicleEngineEntity> engines,
	        System.Collections.Generic.IReadOnlyList<Item.ItemVehicleTraitChipEntity> chips)
        {
            var ret = 0;
            var owner = Core.Singleton<Core.GameManager>.Instance.FindVehicleGetOwner(vehicleEntity.EntityId);
            if (owner != null)
            {
                var skill = owner.GetLearnedSkill("SECRET_AIM");
                if (skill != null)
                    ret = UnityEngine.Mathf.CeilToInt(GetTotalAttack(vehicleEntity,weapons,engines,chips) * skill.GetParameter() / 100f);
            }
            return ret;
        }

        /// <summary>
        /// Returns the active PC farthest from from by full 3D distance, skipping from itself. Ties
        /// keep the earlier PC because the comparison is strict; with no other PC it returns null
        /// and sets distance to -1.
        /// </summary>
        public static CharacterBrainBase GetMostDistantPc(CharacterBrainBase from, out float distance)
        {
	        var pcObjs = GameManager.Instance.GetActivePcGameObjects();
	        CharacterBrainBase ret = null;
	        var maxMagnitude = -1f;
	        for (int i = 0; i < pcObjs.Length; i++)
	        {
		        var pc = pcObjs[i];
		        if (pc != from)
		        {
			        var pcMagnitude = Vector3.Distance(pc.transform.position, from.transform.position);
			        if (maxMagnitude < pcMagnitude)
			        {
				        maxMagnitude = pcMagnitude;
				        ret = pc;
			        }
		        }
	        }
	        distance = maxMagnitude;
	        return ret;
        }
    }
}
