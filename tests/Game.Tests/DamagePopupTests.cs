using Dogs.Master;
using Garvaren.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Damage numbers in battle: a DamagePopup writes the damage and its note through TextMeshPro,
	// fades in, holds and fades out over the times in the master constants, then goes back to the pool.
	[Collection("EngineHost")]
	public class DamagePopupTests
	{
		static DamagePopupMenu.PopupFactor Factor(int damage, string sub, bool reduced)
		{
			var f = new DamagePopupMenu.PopupFactor();
			f.SetFactor(Vector3.zero, damage, UiUtils.ColorType.RED, sub, UiUtils.ColorType.NORMAL, MmBuff.ProcessType.NONE, reduced);
			return f;
		}

		[Fact]
		public void PopupShowsTheDamageThenFadesAwayOnItsTimes()
		{
			World.Dogs("DamagePopup"); // fade 0.25 s, display 0.5 s
			DamagePopupMenu.CanMovingPopup = true;
			var popup = Object.Instantiate(Resources.Load<GameObject>("DamagePopup")).GetComponent<DamagePopup>();
			var damage = popup.transform.Find("Damage").GetComponent<TextMeshProUGUI>();
			var sub = popup.transform.Find("Sub").GetComponent<TextMeshProUGUI>();
			popup.Initialize();
			Assert.False(popup.gameObject.activeSelf);

			popup.Setup(Factor(1234, "CRITICAL", true));
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("1234", damage.text);
			Assert.Equal("CRITICAL", sub.text);
			Assert.Equal(UiUtils.GetColor(UiUtils.ColorType.RED).r, damage.color.r);
			Assert.Equal(0f, damage.alpha);
			// The reduction mark sits just left of the number: -(width of "1234" + its own width) / 2.
			var mark = (RectTransform)popup.transform.Find("Reduction");
			Assert.True(mark.gameObject.activeSelf);
			Assert.Equal(-(damage.preferredWidth + mark.sizeDelta.x) / 2f, mark.localPosition.x, 3);

			EngineHost.Run(8);
			Assert.InRange(damage.alpha, 0.4f, 0.7f);
			EngineHost.Run(10);
			Assert.Equal(1f, damage.alpha);
			Assert.Equal(1f, sub.alpha);
			EngineHost.Run(40); // 0.25 s in + 0.5 s shown, less a frame
			Assert.True(popup.gameObject.activeSelf);
			Assert.True(EngineHost.RunUntil(() => !popup.gameObject.activeSelf, 30));
			Assert.Equal(0f, damage.alpha);

			// Reused from the pool: a string popup has no number.
			popup.Setup(Factor(-1, "MISS", false));
			Assert.Equal("", damage.text);
			Assert.Equal("MISS", sub.text);
			Assert.False(mark.gameObject.activeSelf);
		}
	}
}
