using Garvaren.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The Dogs dog view: the dog house offers it only outside the trial (SAMPLE_PLAY_MODE stays 1);
	// behind that check, by the test's own call, it loads its scene, whose menu lists the opened
	// backdrops (the others as "????") and takes one.
	[Collection("EngineHost")]
	public class DogsDogViewTests
	{
		const string Enter = "Decide KeyBoard", Down = "Cursor Down";

		[Fact]
		public void BehindTheTrialCheckTheDogViewListsAndTakesAnOpenedBackdrop()
		{
			DogsShopTests.ToTheCamp(0, "SF_CAMP_OPEN_DOGHOUSE");
			DogsShopTests.Press(Down, Enter);	// the Dog House (under Quests)
			Assert.True(MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.DOG_HOUSE));
			Assert.Null(GameObject.Find("Factor:" + UiUtils.GetTextMessageMaster("DOG_VIEW_MENU_TITLE")));

			// what the dog house's dog view row does, with the first backdrop opened
			MenuManager.Instance.SetDogViewDecoration(MenuManager.DogViewDecoration.TypeA, true);
			MenuManager.Instance.GoToDogView();
			Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "DogView", 60 * 10));
			// the scene's menus and fade-in, as a scene's root starts them (the dog view's root is not
			// in the project)
			MenuManager.Instance.InitializeSceneMenu(MenuManager.SceneID.DOG_VIEW);
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.DOG_VIEW_ROOT);
			Garvaren.Core.SceneFadeManager.FadeIn();
			Assert.True(EngineHost.RunUntil(() => !Garvaren.Core.SceneFadeManager.IsFading(), 60 * 5));

			Assert.NotNull(GameObject.Find("Canvas_ScreenSpaceCamera/BG"));	// the scene's backdrop, which the choice sets
			DogsShopTests.Press(Enter);	// change the backdrop
			Assert.True(MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.DOG_VIEW_IMAGE_CONFIG));
			Assert.NotNull(GameObject.Find("Factor:" + (string)Dogs.Core.MasterManager.DogViewImageData.Find("DVI_A").BgName));
			Assert.NotNull(GameObject.Find("Factor:????"));	// the second is not opened yet
			DogsShopTests.Press(Enter);
			Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.DOG_VIEW_ROOT), 60 * 5));
		}
	}
}
