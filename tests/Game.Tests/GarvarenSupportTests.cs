using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dogs.Map;
using Garvaren.Core;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
	// The project's own supporting code outside Pritavex, run as the
	// program joins it: Singleton<T> through the managers AppInitializer creates, the loot crate's
	// timed lid, the NavMesh build sources of an area, the minimap mesh, an unknown item supplier
	// and the straight-line ease.
	[Collection("EngineHost")]
	public class GarvarenSupportTests
	{
		// A fresh world reading a temporary data folder holding the given (path, text) pairs.
		static void Data(params string[] files)
		{
			string dir = Path.Combine(Path.GetTempPath(), "garvaren-support-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			for (int i = 0; i < files.Length; i += 2) File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
			EngineHost.Reset();
			EngineHost.DataFolders.Clear();
			EngineHost.DataFolders.Add(dir);
		}

		// A static of Dogs.Map.DungeonManager (internal to the game).
		static void Dungeon(string method, params object[] args) =>
			typeof(FieldNavMeshBuilder).Assembly.GetType("Dogs.Map.DungeonManager").GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);

		// As AppInitializer.CreateManagerInstance makes a manager.
		static T CreateManager<T>() where T : MonoBehaviour
		{
			var m = new GameObject($"[{typeof(T).Name}]").AddComponent<T>();
			UnityEngine.Object.DontDestroyOnLoad(m.gameObject);
			return m;
		}

		// The manager made as the start makes it is the Instance the static flag calls use, and it outlives a scene load.
		[Fact]
		public void InstanceIsTheManagerTheStartCreatedAndItKeepsTheFlags()
		{
			EngineHost.Reset();
			var flags = CreateManager<FlagManager>();
			EngineHost.Step();
			FlagManager.SetFlag("SF_QUEST_010", 2);
			UnityEngine.SceneManagement.SceneManager.LoadScene("SupportTestNextScene");
			EngineHost.Run(2);
			Assert.Same(flags, Singleton<FlagManager>.Instance);
			Assert.True(Singleton<FlagManager>.IsInitialized);
			Assert.Equal(2, FlagManager.GetIntegerFlag("SF_QUEST_010"));
		}

		// No manager: Instance answers null and the flag calls read 0; asking never makes one.
		[Fact]
		public void WithoutAManagerInstanceIsNullAndNoneIsMade()
		{
			EngineHost.Reset();
			Assert.Null(Singleton<FlagManager>.Instance);
			Assert.False(Singleton<FlagManager>.IsInitialized);
			Assert.Equal(0, FlagManager.SetFlag("SF_QUEST_010", 2));
			Assert.Equal(0, FlagManager.GetIntegerFlag("SF_QUEST_010"));
			Assert.Null(UnityEngine.Object.FindObjectOfType<FlagManager>());
		}

		// A destroyed manager is no longer the Instance; a new one is.
		[Fact]
		public void ADestroyedManagerIsGoneAndTheNextOneTakesItsPlace()
		{
			EngineHost.Reset();
			var first = CreateManager<QuestFlagManager>();
			Assert.Same(first, Singleton<QuestFlagManager>.Instance);
			UnityEngine.Object.Destroy(first.gameObject);
			EngineHost.Step();
			Assert.Null(Singleton<QuestFlagManager>.Instance);
			var second = CreateManager<QuestFlagManager>();
			Assert.Same(second, Singleton<QuestFlagManager>.Instance);
		}

		// The loading panel hides itself in Awake; the instance registered there still answers, so it can be shown.
		[Fact]
		public void AManagerThatHidesItselfIsStillTheInstance()
		{
			Data("LoadingPanel.prefab.json", "{\"name\":\"LoadingPanel\",\"components\":[{\"$class\":\"Garvaren.UI.LoadingPanel\",\"m_images\":[\"./Image\"]}],\"children\":[{\"name\":\"Image\",\"active\":false}]}");
			var panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("LoadingPanel"));
			Assert.False(panel.activeSelf);
			Singleton<Garvaren.UI.LoadingPanel>.Instance.Show();
			Assert.True(panel.activeSelf);
			Assert.True(panel.transform.Find("Image").gameObject.activeSelf);
		}

		// Space opens the crate over about half a second (30 frames) and closes it again;
		// a press while the lid moves is ignored.
		[Fact]
		public void TheCrateOpensAndClosesOverHalfASecondAndIgnoresPressesWhileMoving()
		{
			EngineHost.Reset();
			var go = new GameObject("Crate");
			var crate = go.AddComponent<LootCrate>();
			go.AddComponent<LootCrateKeyController>();
			EngineHost.Step();
			Assert.True(crate.IsClosed());
			EngineHost.QueueButtons(new[] { "Space" });
			EngineHost.Run(10);
			Assert.True(crate.IsOpeningOrClosing());
			EngineHost.QueueButtons(new[] { "Space" });
			EngineHost.Run(15);
			Assert.True(crate.IsOpeningOrClosing());
			EngineHost.Run(6);
			Assert.True(crate.IsOpen());
			EngineHost.QueueButtons(new[] { "Space" });
			EngineHost.Run(25);
			Assert.True(crate.IsOpeningOrClosing());
			EngineHost.Run(6);
			Assert.True(crate.IsClosed());
		}

		// DungeonManager tags the collision meshes, then the area's builder gathers the meshes of
		// the live tags of its own area only.
		[Fact]
		public void TheBuilderGathersTheLiveTaggedMeshesOfItsAreaOnly()
		{
			int field = LayerMask.NameToLayer("Collision_Field");
			string mesh = "{\"$class\":\"UnityEngine.MeshFilter\"}";
			Data("Field.prefab.json", "{\"name\":\"Field\",\"components\":[{\"$class\":\"Dogs.Map.FieldNavMeshBuilder\"}],\"children\":["
				+ $"{{\"name\":\"Floor\",\"layer\":{field},\"components\":[{mesh}]}},"
				+ $"{{\"name\":\"Wall\",\"layer\":{field},\"components\":[{mesh}]}},"
				+ $"{{\"name\":\"Hidden\",\"layer\":{field},\"active\":false,\"components\":[{mesh}]}},"
				+ $"{{\"name\":\"Deco\",\"components\":[{mesh}]}},"
				+ $"{{\"name\":\"Other\",\"components\":[{mesh},{{\"$class\":\"Dogs.Map.NavMeshSourceTag\",\"m_area\":\"D\"}}]}}]}}");
			var root = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Field"));
			EngineHost.Step();
			Dungeon("TagToFieldMeshes", root);
			var builder = root.GetComponent<FieldNavMeshBuilder>();
			var sources = typeof(FieldNavMeshBuilder).GetField("m_Sources", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<Mesh[]> meshes = () => ((List<NavMeshBuildSource>)sources.GetValue(builder)).Select(s => (Mesh)s.sourceObject).ToArray();
			Func<string, Mesh> of = n => root.transform.Find(n).GetComponent<MeshFilter>().mesh;

			builder.Refresh(false);
			Assert.True(builder.IsDone());
			Assert.Equal(new[] { of("Floor"), of("Wall") }, meshes());

			root.transform.Find("Wall").gameObject.SetActive(false);
			builder.Refresh(false);
			Assert.Equal(new[] { of("Floor") }, meshes());
		}

		// The minimap's 3D map registers itself, and DungeonManager's request fills its mesh from the NavMesh.
		[Fact]
		public void TheMinimapRequestRebuildsTheRegisteredMapsMesh()
		{
			EngineHost.Reset();
			var go = new GameObject("MiniMap3D");
			var filter = go.AddComponent<MeshFilter>();
			go.AddComponent<RenderNavMesh>();
			var before = filter.mesh;
			Dungeon("StartMiniMapRenderNavMesh");
			Assert.NotSame(before, filter.mesh);
			Assert.Equal(NavMesh.CalculateTriangulation().indices.Length, filter.mesh.triangles.Length);
		}

		// A supplier id the master data lacks drops no gold and no item, and the game goes on.
		[Fact]
		public void AnUnknownSupplierDropsNothing()
		{
			World.Dogs();
			global::Dogs.Core.ItemSupplier.Supply("NO_SUCH_SUPPLIER", out int gold, out string[] ids, false, 1f);
			Assert.Equal(0, gold);
			Assert.Empty(ids);
			Dungeon("ItemGenerateFromItemSupplier", "NO_SUCH_SUPPLIER", Vector3.zero, 1f, false, false);
		}

		// A guided shot whose speed eases with EaseFunc.None (its default) speeds up by the same
		// amount every frame, from 0 to 60 units/s over one second, then flies on at 60.
		[Fact]
		public void AShotEasedWithNoneSpeedsUpInAStraightLine()
		{
			Data("Shot.prefab.json", "{\"name\":\"Shot\",\"components\":[{\"$class\":\"Pritavex.Effect.Bullet.FX_GuidedBulletBehaviour\",\"_initialVelocity\":0,\"_maxVelocity\":60,\"_timeVelocity\":1}]}");
			var clock = Pritavex.Core.TimeManager.SystemTime;
			while (clock.IsStopped) clock.Resume();
			clock.TimeScale = 1f;
			Pritavex.Core.TimeManager.Start();
			var owner = new GameObject("Owner");
			var target = new GameObject("Target");
			target.transform.position = new Vector3(0, 0, 1000);
			var shot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Shot")).GetComponent<Pritavex.Effect.Bullet.FX_GuidedBulletBehaviour>();
			shot.Initialize(Pritavex.Battle.ReferenceHelper.Get(target, false, false), Pritavex.Battle.ReferenceHelper.Get(owner, false, false), Vector3.zero, true, false, false);
			var z = new List<float>();
			for (int i = 0; i < 90; i++) { EngineHost.Step(); z.Add(shot.transform.position.z); }
			var step = z.Zip(z.Skip(1), (a, b) => (b - a) * 60f).ToList(); // speed each frame, units/s
			var ramp = step.SkipWhile(v => v < 1e-4f).TakeWhile(v => v < 60f - 1e-3f).ToList();
			Assert.InRange(ramp.Count, 55, 61);
			foreach (var (a, b) in ramp.Zip(ramp.Skip(1))) Assert.Equal(1f, b - a, 2); // +60 units/s over 60 frames
			Assert.Equal(60f, step[^1], 2);
		}
	}
}
