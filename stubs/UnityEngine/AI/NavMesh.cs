// Stand-in for UnityEngine.AI navigation (plain: no navmesh is built, every point counts as on it and paths run straight,
// except where a carving obstacle cuts a hole: an agent's Move stops at its edge).
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }
    public enum NavMeshBuildSourceShape { Mesh, Terrain, Box, Sphere, Capsule, ModifierBox }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
        public int[] areas;
    }

    public struct NavMeshBuildSettings
    {
        public int agentTypeID { get; set; }
        public float agentRadius { get; set; }
        public float agentHeight { get; set; }
        public float agentSlope { get; set; }
        public float agentClimb { get; set; }
        public float minRegionArea { get; set; }
        public bool overrideVoxelSize { get; set; }
        public float voxelSize { get; set; }
        public bool overrideTileSize { get; set; }
        public int tileSize { get; set; }
    }

    public struct NavMeshBuildSource
    {
        public Matrix4x4 transform { get; set; }
        public Vector3 size { get; set; }
        public NavMeshBuildSourceShape shape { get; set; }
        public int area { get; set; }
        public Object sourceObject { get; set; }
        public Component component { get; set; }
    }

    public sealed class NavMeshData : Object
    {
        public NavMeshData() { }
        public NavMeshData(int agentTypeID) { }
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
    }

    public struct NavMeshDataInstance
    {
        public bool valid { get; internal set; }
        public void Remove() { valid = false; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static readonly string[] Areas = { "Walkable", "Not Walkable", "Jump", "S", "M", "L", "XL" };
        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always reports a hit at the source point itself and ignores maxDistance and
            // areaMask, whereas Unity returns false when no navmesh lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = areaMask, hit = true };
            return true;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Gives a straight two-corner path with status PathComplete whatever lies between,
            // whereas Unity follows the baked navmesh and can report a partial or invalid path.
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public static int GetAreaFromName(string areaName) => System.Array.IndexOf(Areas, areaName);
        public static NavMeshBuildSettings GetSettingsByIndex(int index) => new NavMeshBuildSettings
        {
            agentTypeID = index, agentRadius = 0.5f, agentHeight = 2f, agentSlope = 45f, agentClimb = 0.75f, minRegionArea = 2f, voxelSize = 0.1666667f, tileSize = 256
        };
        public static NavMeshDataInstance AddNavMeshData(NavMeshData data) => new NavMeshDataInstance { valid = data != null };
        /// <summary>
        /// Does nothing here, whereas Unity removes the added data from navigation.
        /// </summary>
        public static void RemoveNavMeshData(NavMeshDataInstance handle) { }
        public static NavMeshTriangulation CalculateTriangulation() => new NavMeshTriangulation { vertices = new Vector3[0], indices = new int[0], areas = new int[0] };
    }

    public static class NavMeshBuilder
    {
        public static bool UpdateNavMeshData(NavMeshData data, NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds) => data != null;
        // Nothing is baked, so the update is finished at once.
        public static AsyncOperation UpdateNavMeshDataAsync(NavMeshData data, NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds)
        {
            var op = new AsyncOperation(); op.Finish(); return op;
        }
    }

    // Keeps its settings and its path; it does not move by itself (no navigation runs).
    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Next; bool m_NextSet;
        public Vector3 destination { get; set; }
        public bool hasPath { get; private set; }
        public bool pathPending => false; // paths are computed at once
        public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathComplete;
        public bool isStopped { get; set; }
        /// <summary>
        /// Always true here, whereas Unity reports false while the agent is not placed on a
        /// navmesh.
        /// </summary>
        public bool isOnNavMesh => true;
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public int agentTypeID { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity => Vector3.zero;
        public Vector3 steeringTarget => hasPath ? destination : transform.position;
        /// <summary>
        /// Straight-line distance to the destination here, whereas Unity measures along the path's
        /// corners.
        /// </summary>
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0f;
        public Vector3 nextPosition
        {
            get => updatePosition || !m_NextSet ? transform.position : m_Next;
            set { m_Next = value; m_NextSet = true; if (updatePosition) transform.position = value; }
        }
        /// <summary>
        /// Accepts any target and sets hasPath at once, whereas Unity computes a path first and can
        /// return false.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target; hasPath = true; pathStatus = NavMeshPathStatus.PathComplete; return true;
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);
        public void ResetPath() { hasPath = false; }
        public void Stop(bool stopUpdates = false) { isStopped = true; }
        public void Resume() { isStopped = false; }
        /// <summary>
        /// Always succeeds here, whereas Unity returns false when no navmesh lies near the new
        /// position.
        /// </summary>
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; m_Next = newPosition; hasPath = false; return true; }
        // Constrained by the navmesh: a carving obstacle is a hole in it, so the move stops at the hole's edge (the
        // obstacle's box grown by the agent's radius) and slides along it.
        public void Move(Vector3 offset)
        {
            Vector3 from = transform.position, to = from + offset;
            foreach (var o in Object.FindObjectsOfType<NavMeshObstacle>())
            {
                if (!o.carving || !o.isActiveAndEnabled || o.GetComponentInParent<NavMeshAgent>() == this) continue;
                Vector3 c = o.transform.TransformPoint(o.center), e = Vector3.Scale(o.size, o.transform.lossyScale) * 0.5f;
                float x0 = c.x - e.x - radius, x1 = c.x + e.x + radius, z0 = c.z - e.z - radius, z1 = c.z + e.z + radius;
                if (to.x <= x0 || to.x >= x1 || to.z <= z0 || to.z >= z1) continue;
                if (from.x <= x0) to.x = x0; else if (from.x >= x1) to.x = x1; else if (from.z <= z0) to.z = z0; else if (from.z >= z1) to.z = z1;
            }
            transform.position = to; m_Next = to;
        }
    }

    // A box obstacle (its centre and size on its transform); a carving one cuts its box out of the navmesh.
    public class NavMeshObstacle : Behaviour
    {
        [SerializeField] Vector3 m_Center; // a view may set them
        [SerializeField] Vector3 m_Size = Vector3.one;
        [SerializeField] bool m_Carve;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        public bool carving { get => m_Carve; set => m_Carve = value; }
    }
}
