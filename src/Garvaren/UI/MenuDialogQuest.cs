/*
 * Quest dialog that fills its message and yes/no callbacks from startup data. It shows the
 * character sprite looked up by pcId, or hides the image when the flag is false, then runs the
 * base dialog start.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Garvaren.UI
{
	public class MenuDialogQuest : MenuDialog
	{
		public class MenuDialogQuestParam
		{
			public string messageText;
			public string pcId;
			public Callback yesCallback;
			public Callback noCallback;
			public bool visibleCaharacterSprite;

			public MenuDialogQuestParam(string messageText, string pcId, Callback yesCallback, Callback noCallback , bool visibleCaharacterSprite = true )
			{
				this.messageText = messageText;
				this.pcId = pcId;
				this.yesCallback = yesCallback;
				this.noCallback = noCallback;
				this.visibleCaharacterSprite = visibleCaharacterSprite;
			}
		}

		[SerializeField]
		private Image _dogImage = null;

		[SerializeField]
		private CharcterSprites _sprites = null;

		public override void MenuStart()
		{
			MenuDialogQuestParam param = _startUpData as MenuDialogQuestParam;
			SetCallback(param.yesCallback, param.noCallback);
			SetTextMessage(param.messageText);
			_dogImage.sprite = _sprites.GetCharacterSprite(param.pcId);
			// The sprite is set even when hidden; the flag only toggles the image's GameObject.
			_dogImage.gameObject.SetActive(param.visibleCaharacterSprite);
			base.MenuStart();
		}

	}
}
