using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pritavex.Core;
using Pritavex.UI;
using Pritavex.UI.MainMenu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The iron base's menus from the start: its field objects' scripts open the top menu, the bar and
	// the jukebox, and closing each hands the field back.
	[Collection("EngineHost")]
	public class PritavexIronBaseTests
	{
		/// <summary>New Game through the start, the road to the iron base and its greeting, then the given buttons.</summary>
		static void AtTheIronBase(params string[] buttons) =>
			Play(new[] { "Decide", "Decide", "-@3", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2" }.Concat(buttons));

		static void Play(IEnumerable<string> buttons)
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-ib-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(buttons);
		}

		// the outpost's box (150 gold) on the way
		static void WithTheBoxsGoldAtTheIronBase(params string[] buttons) =>
			Play(new[] { "Decide", "Decide", "-@3", "+Move Horizontal@1", "Interact", "-@1", "-Move Horizontal@1", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2" }.Concat(buttons));

		static void Press(params string[] buttons) => PritavexFieldTests.Press(buttons);
		static string Screen => PritavexFieldTests.Screen;

		// The wanted's flag at 2 (as its defeat leaves it): the iron base's map-in pays its bounty through the reward
		// pop-up, whose count-down adds the prize to the gold and the records' reward total; Decide closes it. Once.
		[Fact]
		public void TheDefeatedWantedsBountyIsPaidAtTheIronBaseOnce()
		{
			Play(new[] { "Decide", "Decide", "-@3" });
			var gm = GameManager.Instance;
			gm.SetFlag("SF_WANTED_010", 2);
			Press("-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2");
			Assert.Contains("_text_name: Scrap Hound / _text_reward: 500 G / _text_money: 0", Screen);
			Assert.True(EngineHost.RunUntil(WantedSonS_Finish.IsWait, 60 * 15));
			Assert.Contains("_text_reward: 0 G / _text_money: 500 / Stamp: Paid", Screen);
			Assert.Equal(500, gm.Gold);
			Assert.Equal(500, gm.GetIntegerFlag("SF_ACHIEVEMENT_TOTAL_WANTED_REWARD"));
			Press("-", "Decide");
			Assert.DoesNotContain("Scrap Hound", Screen);
			Assert.False(gm.IsUserControlLocked);
			// back to the outpost and in again: nothing more is paid
			Press("-Move Vertical@2", "-@4", "-Move Vertical@2", "-@4");
			Assert.Equal("IB", MapJumpManager.Instance.CurrentSceneName);
			Assert.DoesNotContain("Scrap Hound", Screen);
			Assert.Equal(500, gm.Gold);
		}

		[Fact]
		public void TheCounterTheBarAndTheJukeBoxOpenFromTheirPlaces()
		{
			// the counter a second's walk to the left
			AtTheIronBase("-Move Horizontal@1", "Interact");
			Assert.Contains("T: Shop / T: Garage / T: Go out", Screen);
			Assert.True(GameManager.Instance.IsUserControlLocked);
			Press("Cancel");
			Assert.Null(UnityEngine.Object.FindObjectOfType<IronBaseMenuTop>());
			Assert.False(GameManager.Instance.IsUserControlLocked);

			// the bar a second's walk ahead of the arrival: the house beer ordered
			AtTheIronBase("+Move Vertical@1", "Interact");
			Assert.Contains("T: Beer", Screen);
			Press("Decide");
			Assert.Null(UnityEngine.Object.FindObjectOfType<BarMenu>());
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("SF_ORDERED_ALCOHOL_FIRST_TIME"));
			Assert.False(GameManager.Instance.IsUserControlLocked);

			// the jukebox to the bar's left: its first record played
			Press("-Move Horizontal@1", "Interact", "Decide");
			Assert.Contains("T: Outpost blues", Screen);
			Assert.True(UnityEngine.Object.FindObjectsOfType<JukeBoxMenuElement>().Single(e => e.ItemId == "REC_010").IsPlay);
			Press("Cancel");
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void AHeavierCannonReplacesTheBuggysOnItsStatusPage()
		{
			AtTheIronBase();
			var gm = GameManager.Instance;
			var taris = gm.GetPartyMenber(0);
			var buggy = Pritavex.Character.VehicleEntity.Create("VE_BUGGY_010", "CHASSIS_BUGGY_010", true);
			taris.ChangeVehicleAssociation(buggy.EntityId);
			gm.AddItemIntoInventory(Pritavex.Item.ItemVehicleWeaponEntity.Create("VWID_CANNON_020", 0, 4));
			// the status's vehicle, its weapons, the first (cannon) mount, then the inventory's first row
			Press("OpenMainMenu", "Cursor Right", "Decide", "Decide", "Decide");
			Assert.Contains("_publicName_focus: Heavy Cannon / _textName: CANNON / _textNumber: 2 / _publicName_defocus: Light Cannon", Screen);
			Press("Decide");
			Assert.Equal("VWID_CANNON_020", buggy.GetWeapon(0).ItemId);
			Assert.Equal("VWID_MG_010", buggy.GetWeapon(1).ItemId);
			Assert.Contains("_publicName_focus: Heavy Cannon / _textName: MACHINEGUN", Screen);
			Press("OpenMainMenu");
			Assert.False(gm.IsUserControlLocked);
		}
	
		[Fact]
		public void TheGarageHandsOverTheBuggyAndGoingOutGivesItADriver()
		{
			// the garage a second's walk to the right: its mechanic's message, then the counter to the far left
			AtTheIronBase("+Move Horizontal@1", "Interact", "Decide", "Decide");
			var gm = GameManager.Instance;
			var taris = gm.GetPartyMenber(0);
			var buggy = gm.GetAllVehicleEntities(false).Single();
			Assert.Equal("CHASSIS_BUGGY_010", buggy.ChassisId);
			Assert.Null(taris.GetLastVehicle());
			Assert.False(gm.IsUserControlLocked);
			// Go out, then Taris's vehicle slot and the buggy in its list
			Press("-Move Horizontal@2", "Interact", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Right", "Decide");
			Assert.Contains("_publicName_focus: Buggy", Screen);
			Press("Decide");
			Assert.Same(buggy, taris.GetLastVehicle());
			Assert.Contains("_vehicleName: Buggy", Screen);
			Press("Cancel", "Cancel");
			Assert.False(gm.IsUserControlLocked);
			// the garage gives it once
			Press("+Move Horizontal@2", "Interact", "Decide", "Decide");
			Assert.Single(gm.GetAllVehicleEntities(false));
		}
	
		[Fact]
		public void TheGarageTurnsTheBuggysCannonMountIntoAMachineGunMountForItsPrice()
		{
			AtTheIronBase("+Move Horizontal@1", "Interact", "Decide", "Decide");
			var gm = GameManager.Instance;
			var buggy = gm.GetAllVehicleEntities(false).Single();
			// the counter's Garage, Vehicle custom, the buggy, its first mount, then a machine-gun mount for 300 gold
			Press("-Move Horizontal@2", "Interact", "Cursor Down", "Decide", "Decide", "Decide", "Decide", "Decide");
			Assert.Contains("Not enough gold.", Screen);
			Press("Decide");
			Assert.Equal(Pritavex.Master.MmItemVehicleWeapon.VehicleWeaponType.CANNON, buggy.Mounts[0].Type);

			gm.AddGold(1000);
			Press("Decide", "Decide", "Cursor Left", "Decide");
			Assert.Equal(Pritavex.Master.MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN, buggy.Mounts[0].Type);
			// the cannon comes off into the inventory
			Assert.Null(buggy.GetWeapon(0));
			Assert.Equal(700, gm.Gold);
			Press("Cancel", "Cancel", "Cancel", "Cancel");
			Assert.False(gm.IsUserControlLocked);
		}
	
		[Fact]
		public void TheBuggyIsRepaintedOnItsStatusPage()
		{
			AtTheIronBase();
			var buggy = Pritavex.Character.VehicleEntity.Create("VE_BUGGY_010", "CHASSIS_BUGGY_010", true);
			GameManager.Instance.GetPartyMenber(0).ChangeVehicleAssociation(buggy.EntityId);
			// the status's vehicle, Paint, the chassis (after its two weapons), the second colour, then Yes
			Press("OpenMainMenu", "Cursor Right", "Decide", "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Down", "Decide", "Cursor Right", "Decide");
			Assert.Equal("No", MenuCursor.Instance.Current.name);
			Press("Cursor Left", "Decide");
			Assert.Equal(1, buggy.ColorIndex);
			Press("Cancel", "Cancel", "Cancel", "OpenMainMenu");
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}
	
		[Fact]
		public void TheBuggyIsRenamedByTypingOnItsStatusPageButNotToNineLetters()
		{
			AtTheIronBase();
			var buggy = Pritavex.Character.VehicleEntity.Create("VE_BUGGY_010", "CHASSIS_BUGGY_010", true);
			GameManager.Instance.GetPartyMenber(0).ChangeVehicleAssociation(buggy.EntityId);
			// the status's vehicle, Rename, a name typed into its field, then Decide
			Press("OpenMainMenu", "Cursor Right", "Decide", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "type:Excavator", "Decide");
			Assert.Contains("Msg: A name has at most 8 letters.", Screen);
			Press("Decide", "Decide", "type:Rover", "Decide");
			Assert.Contains("Msg: Rename it to this? / Sub: Rover", Screen);
			Assert.Equal("Buggy", buggy.VehicleName);
			Press("Cursor Left", "Decide");
			Assert.Equal("Rover", buggy.VehicleName);
			Assert.Contains("_textCaharaName: Rover", Screen);
		}
	
		[Fact]
		public void TheGarageMakesALightCannonFromTheCratesScrapPlatesThenReinforcesIt()
		{
			// the outpost's box (150 gold), the road to the iron base, then its crate past the garage: three Scrap Plates
			WithTheBoxsGoldAtTheIronBase("+Move Horizontal@2", "Interact", "-@1");
			var gm = GameManager.Instance;
			Assert.Equal(3f, gm.GetItemCount("HOID_MAT_PLATE_010"));
			// the counter's Garage, Weapon create: the Light Cannon's recipe (two plates, 60 gold), then Yes
			Press("-Move Horizontal@3", "Interact", "Cursor Down", "Decide", "Cursor Down", "Cursor Down", "Decide", "Decide");
			Assert.Contains("Msg: Light Cannon: make one?", Screen);
			Press("Cursor Left", "Decide");
			Assert.Contains("ResultName: Light Cannon", Screen);
			var cannon = gm.GetInventoryItems("VWID_CANNON_010").Cast<Pritavex.Item.ItemVehicleWeaponEntity>().Single();
			Assert.Equal(1f, gm.GetItemCount("HOID_MAT_PLATE_010"));
			Assert.Equal(90, gm.Gold);
			// one plate is too few for another
			Press("Decide", "-@3", "Decide");
			Assert.Contains("Msg: Not enough materials.", Screen);
			Press("Decide");
			Assert.Single(gm.GetInventoryItems("VWID_CANNON_010"));

			// back to the garage's menu, Weapon custom: the new cannon, Reinforce (under the heavy cannon's upgrade), Yes
			Press("Cancel", "Cursor Up", "Decide", "Decide", "Cursor Down", "Decide", "Cursor Left", "Decide");
			Assert.Equal(1, cannon.ReinforceStep);
			Assert.Contains("ResultDefence: 12", Screen);
			Assert.Equal(40, gm.Gold);
			Press("Decide", "-@3", "Cancel", "Cancel", "Cancel", "Cancel");
			Assert.False(gm.IsUserControlLocked);
		}

		[Fact]
		public void TheReservesAreThereAgainADayLater()
		{
			// the reserves, ahead and right of the arrival
			AtTheIronBase("+Move Horizontal@0.75", "+Move Vertical@0.5", "Interact", "-@1");
			var gm = GameManager.Instance;
			Assert.Equal(1, gm.GetIntegerFlag("SF_RESERVES_COUNT"));
			// the next day's noon, out to the outpost and back, then the reserves again
			Pritavex.Library.TimeUtils.TimeSpecification(6, 0, 0);
			Pritavex.Library.TimeUtils.TimeSpecification(12, 0, 0);
			Press("-Move Vertical@0.5", "-Move Horizontal@0.75", "-Move Vertical@2", "-@4", "-Move Vertical@2", "-@4", "+Move Horizontal@0.75", "+Move Vertical@0.5", "Interact", "-@1");
			Assert.Equal("IB", MapJumpManager.Instance.CurrentSceneName);
			Assert.Equal(2, gm.GetIntegerFlag("SF_RESERVES_COUNT"));
		}

		[Fact]
		public void WeaponCreatesResultWaitsItsTwoSecondsAgainForASecondCannon()
		{
			// the box's gold, the crate's three plates and one more, then the counter's Garage, Weapon create: a Light Cannon
			WithTheBoxsGoldAtTheIronBase("+Move Horizontal@2", "Interact", "-@1");
			var gm = GameManager.Instance;
			gm.AddItemIntoInventory(Pritavex.Item.ItemHumanOtherEntity.Create("HOID_MAT_PLATE_010"));
			Press("-Move Horizontal@3", "Interact", "Cursor Down", "Decide", "Cursor Down", "Cursor Down", "Decide", "Decide", "Cursor Left", "Decide", "Decide", "-@3");
			// a second one: its result stays up after Decide, as the first did, and closes two seconds later
			Press("Decide", "Cursor Left", "Decide", "Decide");
			Assert.Contains("ResultName: Light Cannon", Screen);
			Press("-@3");
			Assert.DoesNotContain("ResultName", Screen);
			Assert.Equal(2, gm.GetInventoryItems("VWID_CANNON_010").Count());
			Press("Cancel", "Cancel", "Cancel");
			Assert.False(gm.IsUserControlLocked);
		}

		[Fact]
		public void WeaponCreateListsNoRecipeUntilItsMaterialIsKnown()
		{
			// the counter's Garage, Weapon create, before any Scrap Plate was found
			AtTheIronBase("-Move Horizontal@1", "Interact", "Cursor Down", "Decide", "Cursor Down", "Cursor Down", "Decide");
			Assert.Contains("_publicName_focus: No weapon to make", Screen);
			Assert.DoesNotContain("Light Cannon", Screen);
			Press("Cancel", "Cancel", "Cancel");
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void TheBuggysLightCannonBecomesAHeavyCannonOnItsMountByTheUpgradeRecipe()
		{
			// the box's gold, the garage's buggy, the crate's plates, then the counter's Garage, Weapon custom, the buggy's cannon
			WithTheBoxsGoldAtTheIronBase("+Move Horizontal@1", "Interact", "Decide", "Decide", "+Move Horizontal@1", "Interact", "-@1");
			var gm = GameManager.Instance;
			var buggy = gm.GetAllVehicleEntities(false).Single();
			Press("-Move Horizontal@3", "Interact", "Cursor Down", "Decide", "Cursor Down", "Decide", "Decide");
			Assert.Contains("_publicName_focus: Heavy Cannon (upgrade)", Screen);
			// the upgrade costs the recipe's two plates and 100 gold; the light cannon itself is the part
			Press("Decide", "Cursor Left", "Decide");
			Assert.Contains("ResultName: Heavy Cannon", Screen);
			Assert.Equal("VWID_CANNON_020", buggy.GetWeapon(0).ItemId);
			Assert.False(gm.HasItem("VWID_CANNON_010"));
			Assert.Equal(1f, gm.GetItemCount("HOID_MAT_PLATE_010"));
			Assert.Equal(50, gm.Gold);
			Press("Decide", "-@3", "Cancel", "Cancel", "Cancel");
			Assert.False(gm.IsUserControlLocked);
		}

		[Fact]
		public void TheCountersShopRefusesARifleForTooLittleGoldSellsItForEnoughAndBuysItBack()
		{
			// the counter's Shop, Buy, people's goods, the weapons' tab: the rifle of DEFAULT_SHOP_ID at 300
			AtTheIronBase("-Move Horizontal@1", "Interact", "Decide", "Decide", "Cursor Down", "Decide", "Cursor Right", "Decide");
			var gm = GameManager.Instance;
			Assert.Contains("Msg: Not enough gold.", Screen);
			Press("Decide");
			Assert.False(gm.HasItem("HWID_RIFLE_010"));

			gm.AddGold(1000);
			// one rifle in the quantity dialog, then Yes on the price's dialog
			Press("Decide", "Decide", "Cursor Left", "Decide");
			Assert.Equal(700, gm.Gold);
			Assert.Equal(1f, gm.GetItemCount("HWID_RIFLE_010"));
			// no to equipping it now, back to Buy, then Sell: the rifle after the handgun, one, Yes
			Press("Cancel", "Cancel", "Cancel", "Cursor Down", "Decide", "Cursor Down", "Decide", "Cursor Right", "Cursor Down", "Decide", "Decide", "Cursor Left", "Decide");
			Assert.False(gm.HasItem("HWID_RIFLE_010"));
			Assert.True(gm.Gold > 700);
			Press("Cancel", "Cancel", "Cancel", "Cancel");
			Assert.False(gm.IsUserControlLocked);
			Assert.False(TimeManager.SystemTime.IsStopped);
		}
	
		[Fact]
		public void GoingOutWithTheBuggyPutsThePartyOnItAtTheOutpostWhereTheRideMenuGetsOffAndOn()
		{
			// the garage's buggy, the counter's Go out, Taris's vehicle slot and the buggy
			AtTheIronBase("+Move Horizontal@1", "Interact", "Decide", "Decide", "-Move Horizontal@2", "Interact", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Right", "Decide", "Decide");
			var gm = GameManager.Instance;
			var taris = gm.GetPartyMenber(0);
			// the departure, its time pop-up and the travel point list
			Press("Cursor Up", "Decide");
			Assert.Contains("T: Now / T: In the morning / T: At night", Screen);
			Press("Decide");
			Assert.Contains("_publicName_focus: Outpost", Screen);
			Press("Decide", "-@10");
			Assert.Equal("OP", MapJumpManager.Instance.CurrentSceneName);
			Assert.True(taris.IsRiding);
			Assert.False(gm.IsUserControlLocked);
			// the ride menu on the field, Taris's row (left of its buttons) and his ride window: Get off
			Press("RideMenu", "Cursor Left", "Decide");
			Assert.Contains("_publicName_focus: Get off", Screen);
			Press("Decide", "Cancel", "Cancel", "-@3");
			Assert.False(taris.IsRiding);
			Assert.Null(UnityEngine.Object.FindObjectOfType<BoardingMenu>());
			// on foot the player walks; the same window then offers to board, and Board all boards
			var before = gm.GetPlayerTransform().position;
			Press("+Move Vertical@1");
			Assert.True(Vector3.Distance(before, gm.GetPlayerTransform().position) > 2f);
			Press("RideMenu", "Cursor Left", "Decide");
			Assert.Contains("_publicName_focus: Board", Screen);
			Press("Cancel", "Cancel", "Decide", "Cancel", "-@3");
			Assert.True(taris.IsRiding);
			Assert.False(gm.IsUserControlLocked);
		}

		// Mira stands at the base (her spawner's NewTalkBridge records a talk): her marker shows until she is talked to;
		// joined by the debug menu near the outpost's rat, her turns in its battle raise her count and bring it back.
		[Fact]
		public void MirasNewTalkMarkerClearsOnATalkAndComesBackAfterABattle()
		{
			AtTheIronBase();
			Assert.Contains("NewTalk: !", Screen);
			Press("-Move Horizontal@0.5", "+Move Vertical@0.5", "Interact", "-@2", "Decide", "-@1");
			Assert.DoesNotContain("NewTalk", Screen);
			Press("+Move Horizontal@0.45", "-Move Vertical@2.5", "-@4", "+Move Vertical@13.5", "OnDebug&DebugMenu", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down",
				"Cursor Down", "Decide", "Cursor Down", "Cursor Down", "Decide", "OnDebug&DebugMenu", "-@1", "OnDebug&DebugMenu", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Decide",
				"Cursor Down", "Decide", "OnDebug&DebugMenu", "-@1", "+Move Vertical@2", "-@4", "Decide", "-@2", "Decide", "-@2", "Decide", "-@1.5", "OpenMainMenu", "-@2", "Decide", "-@2", "Decide", "-@2", "Decide");
			Assert.True(EngineHost.RunUntil(() => !Pritavex.Battle.BattleManager.IsInWar, 3600));
			Assert.True(GameManager.Instance.GetHumanEntity("PC001").LikeabilityUpCount > GameManager.Instance.HasTalkedTo("PC001"));
			Press("-@2", "OpenMainMenu", "-@1", "MainTab Next", "-@1", "Decide", "-@1", "Decide", "-@1", "Cursor Left", "Decide", "-@4");
			Assert.Contains("NewTalk: !", Screen);
		}
	}
}
