using System;
using System.IO;
using Pritavex.Core;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	[Collection("EngineHost")]
	public class PritavexGapTests
	{
		readonly ITestOutputHelper _out;
		public PritavexGapTests(ITestOutputHelper o) { _out = o; }

		static void World(params string[] files)
		{
			string dir = Path.Combine(Path.GetTempPath(), "pritavex-gap-" + Guid.NewGuid().ToString("N"));
			for (int i = 0; i < files.Length; i += 2)
			{
				string f = Path.Combine(dir, files[i]);
				Directory.CreateDirectory(Path.GetDirectoryName(f));
				File.WriteAllText(f, files[i + 1]);
			}
			EngineHost.Reset();
			EngineHost.DataFolders.Clear();
			EngineHost.DataFolders.Add(dir);
			Application.persistentDataPath = dir;
		}

		const string Managers = "Managers.prefab.json", ManagersView = "{\"name\":\"GameManager\",\"components\":[{\"$class\":\"Pritavex.Core.GameManager\"}],\"children\":[{\"name\":\"MasterManager\",\"components\":[{\"$class\":\"Pritavex.Core.MasterManager\"}]}]}";
		const string Consts = "MasterData/PrineRaConst.json", ConstsJson = "{\"$class\":\"Pritavex.Master.PrineRaConst\",\"_list\":[{\"_name\":\"OFFSET_DATETIME\",\"_value\":28800},{\"_name\":\"SECONDS_IN_DAY\",\"_value\":86400}]}";
		const string Chara = "MasterData/MmCharacter.json", CharaJson = "{\"$class\":\"Pritavex.Master.MmCharacter\",\"_list\":[{\"_pcId\":\"PC000\",\"_jobId\":\"HUNTER\",\"_charaModelId\":\"M0\",\"_baseHp\":120,\"_baseStrength\":12,\"_initialSkillIds\":[]}]}";

		[Fact]
		public void Probe()
		{
			World(Managers, ManagersView, Consts, ConstsJson, Chara, CharaJson);
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Managers"));
			EngineHost.Step();
			var gm = Singleton<GameManager>.Instance;
			_out.WriteLine("mm completed " + Singleton<MasterManager>.Instance.IsCompleted);
			gm.InitializeAsNewGame();
			_out.WriteLine("init " + GameManager.IsSaveDataInitialized + " time " + gm.CurrentTime);
		}
	}
}
