/*
 * Dialog that shows a long list in pages of 11 entries, with a page label and a next-page step
 * that wraps around. Startup data provides the message, the yes/no callbacks, the list and an
 * optional decide sound, and these are applied before base setup runs.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Garvaren.UI
{
	public class MenuDialogList : MenuDialog
	{
		public class MenuDialogListParam
		{
			public string messageText;
			public Callback yesCallback;
			public Callback noCallback;
			public List<MenuListModuleParameterBase> list;
			public string seId;

			public MenuDialogListParam(string messageText, Callback yesCallback, Callback noCallback, List<MenuListModuleParameterBase> list, string seId = "")
			{
				this.messageText = messageText;
				this.yesCallback = yesCallback;
				this.noCallback = noCallback;
				this.list = list;
				this.seId = seId;
			}
		}

		[SerializeField]
		[Header("表示リスト")]
		private MenuListModule _listModule = null;

		[SerializeField]
		[Header("表示ページ番号")]
		private MenuText _pageText = null;

		private List<MenuListModuleParameterBase> _paramList = null;
		private int _currentPage = 0;
		private const int _onePageCount = 11;
		private int _maxPage = 1;

		public void SetList( List<MenuListModuleParameterBase> list )
		{
			if ( list == null || _listModule == null ) { return; }
			_paramList = list;
			_currentPage = 0;
			// Example: 25 items give ceil(25/11) = 3 pages; an empty list gives 0 pages.
			_maxPage = Mathf.CeilToInt( list.Count / ( float )_onePageCount );
			MakePage();
		}

		public void SetDialogList( string messageText , Callback yesCallback , Callback noCallback , List<MenuListModuleParameterBase> list , string seId )
		{
			SetTextMessage( messageText );
			SetCallback( yesCallback , noCallback );
			SetList( list );
			if (!string.IsNullOrEmpty(seId))
			{
				SetDecideSeId(seId);
			}
		}


		public void NextPage()
		{
			if( _maxPage == 0 ) { return; }
			_currentPage++;
			// Wraps to the first page: from index 2 of 3, 3 % 3 = 0. With no pages, the early
			// return above avoids a modulo by zero.
			_currentPage %= _maxPage;
			MakePage();
		}

		public void MakePage()
		{
			if ( _paramList == null || _listModule == null ) { return; }

			List<MenuListModuleParameterBase> onePageList = new List<MenuListModuleParameterBase>();
			int start = _onePageCount * _currentPage;
			// The end is clamped to the list size: for 25 items, page index 2 covers items 22 to
			// 24, and the label reads "3/3".
			int end = Mathf.Min(_onePageCount * ( _currentPage+1 ) , _paramList.Count);
			for( int i=start; i<end; ++i )
			{
				onePageList.Add( _paramList[i] );
			}

			_listModule.Initialize( onePageList , _onePageCount , true );

			_pageText.SetText(((_currentPage + 1) + "/" + _maxPage));

		}

		public override void MenuStart()
		{
			// A direct cast, so startup data of any other type throws InvalidCastException.
			MenuDialogListParam param = ( MenuDialogListParam )_startUpData;

			SetDialogList( param.messageText , param.yesCallback , param.noCallback , param.list , param.seId );

			base.MenuStart();
		}

		/// <summary>
		/// This empty override replaces the base's input-mode handling, so switching mode while the
		/// list is open neither moves nor clears the cursor.
		/// </summary>
		public override void MenuUpdate()
		{
		}

	}
}
