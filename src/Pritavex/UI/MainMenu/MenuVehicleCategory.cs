/*
 * Splits a vehicle list into pages and shows them in the fixed element slots of the base menu
 * category. SetList assigns the list and computes the page count, so it must run before
 * RefreshElements.
 */
using System;
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pritavex.UI.MainMenu
{
    public class MenuVehicleCategory : MenuCategoryBase
	{
		IReadOnlyList<VehicleEntity> _entity;
		bool _isFocusElement = false;

		/// <summary>
		/// Pages change only when there is more than one page and an element has focus.
		/// </summary>
		public override bool AbleToChangePage => _pageCount != 1 && _isFocusElement;

		public void SetList(IReadOnlyList<VehicleEntity> list)
		{
			_entity = list;
			if (this._pageCountFixed > 0)
			{
				_pageCount = _pageCountFixed;
			}
			else
			{
				// Example with a page size of 8: 17 vehicles give 1 + 16/8 = 3 pages, and 0
				// vehicles give 1 page. A non-zero _pageCountFixed overrides this.
				_pageCount = (_entity.Count == 0) ? (1) : (1 + Mathf.FloorToInt((_entity.Count - 1) / MAX_ELEMENTS_COUNT));
			}
		}
		public void SetIsFocusElement(bool isFocusElement)
		{
			_isFocusElement = isFocusElement;
		}

		public override int RefreshElements()
		{
			int lastPage = _pageCount - 1;

			for (int i = 0; i < _elements.Count; i++)
			{
				_elements[i].HideAll();
				_elements[i].Index = i;
				((MenuVehicleElement)_elements[i]).SetEntity(null);
			}
			int iMax;
			if (_currentPage == lastPage)
			{
				// The last page shows the remainder: 17 % 8 = 1 slot, and 16 % 8 = 0 becomes a
				// full page of 8.
				iMax = _entity.Count % MAX_ELEMENTS_COUNT;
				if (iMax == 0 && _entity.Count != 0)
				{
					iMax = MAX_ELEMENTS_COUNT;
				}
			}
			else
			{
				iMax = MAX_ELEMENTS_COUNT;
			}

			for (int i = 0; i < iMax; i++)
			{
				// A null entry still takes its slot but is shown with an empty name.
				VehicleEntity ent = _entity[_currentPage * MAX_ELEMENTS_COUNT + i];
				//アイテムの所持数超過による未登録分は表示しない
				if(ent != null)
				{
					_elements[i].SetName(ent.VehicleName);
				}
				else
				{
					_elements[i].SetName("");
				}
				
				((MainMenuElement)_elements[i]).HideIcon();
				((MainMenuElement)_elements[i]).HideCount();
				((MenuVehicleElement)_elements[i]).SetEntity(ent);
			}

			return base.RefreshElements();
		}
	}
}
