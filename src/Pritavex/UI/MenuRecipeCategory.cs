/*
 * Fills a page of recipe slots from a recipe list, naming each slot and optionally giving it icons
 * from whichever vehicle master table, weapons first and then engines, holds the recipe's
 * WeaponId. SetEntity stores the list and works out the page count; RefreshElements then resets
 * every slot and fills those the current page needs before handing over to the base class.
 */
using Pritavex.Core;
using Pritavex.Master;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.UI
{
    public class MenuRecipeCategory : MenuCategoryBase
    {
        private List<MmWeaponRecipe.Param> _recipes;
        private bool _isIconView;
        private bool _isFocusElement;
        private bool _isCountView;

        /// <summary>
        /// Paging is offered only while the focus flag is set and the page count is not one.
        /// </summary>
        public override bool AbleToChangePage => _pageCount != 1 && _isFocusElement;

        public void SetEntity(List<MmWeaponRecipe.Param> setRecipes)
        {
            _recipes = setRecipes;

            // A positive _pageCountFixed takes precedence and is used whatever the recipe count.
            if (_pageCountFixed > 0)
            {
                _pageCount = _pageCountFixed;
            }
            else
            {
                // Ceiling division on whole numbers, with an empty list still giving one page: if
                // MAX_ELEMENTS_COUNT were 8, 16 recipes give 1 + 15/8 = 2 pages and 17 give 1 +
                // 16/8 = 3.
                _pageCount = (setRecipes.Count == 0) ? 1 : 1 + Mathf.FloorToInt((setRecipes.Count - 1) / MAX_ELEMENTS_COUNT);
            }
        }

        public void SetIsFocusElement(bool isFocusElement)
        {
            _isFocusElement = isFocusElement;
        }

        public void SetIsIconView(bool isIconView)
        {
            _isIconView = isIconView;
        }

        public void SetIsCountView(bool isCountView)
        {
            _isCountView = isCountView;
        }

        public override int RefreshElements()
        {
            int lastPage = _pageCount - 1;

            int elementCount;

            // Every slot is hidden, reindexed and given a null id first, so slots past this page's
            // count stay empty; each element must be a MenuRecipeElement or the cast throws.
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].HideAll();
                _elements[i].Index = i;

                //ターゲット初期化
                ((MenuRecipeElement)_elements[i]).SetId(null);
            }

            if (_currentPage == lastPage)
            {
                // The last page shows the remainder, or a full page when the count divides evenly,
                // and an empty list shows nothing: with 8 per page, 17 recipes leave 1 on the last
                // page and 16 leave 8.
                elementCount = _recipes.Count % MAX_ELEMENTS_COUNT;
                if (elementCount == 0 && (_recipes.Count != 0))
                {
                    elementCount = MAX_ELEMENTS_COUNT;
                }
            }
            else
            {
                elementCount = MAX_ELEMENTS_COUNT;
            }


            for (int i = 0; i < elementCount; i++)
            {
                MmWeaponRecipe.Param recipe = _recipes[_currentPage * MAX_ELEMENTS_COUNT + i];

                // A null entry still takes its slot, with an empty name, no icon and a null id.
                if (recipe != null)
                {
                    if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(recipe.WeaponId))
                    {
                        _elements[i].SetName(Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(recipe.WeaponId).PublicName);
                    }
                    else if (Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(recipe.WeaponId))
                    {
                        _elements[i].SetName(Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(recipe.WeaponId).PublicName);
                    }
                    else
                    {
                        // A non-null recipe whose WeaponId is in neither table throws, with the id
                        // as the message.
                        throw new ArgumentException(recipe.WeaponId);
                    }

                }
                else
                {
                    _elements[i].SetName("");
                }

                // Icons get separate focus and defocus names from the same table entry as the
                // name.
                if (_isIconView && recipe != null)
                {
                    ((MenuRecipeElement)_elements[i]).ShowIcon();

                    if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(recipe.WeaponId))
                    {
                        ((MenuRecipeElement)_elements[i]).SetIcon(
                            Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(recipe.WeaponId).IconFocusName,
                            Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(recipe.WeaponId).IconDefocusName
                            );
                    }
                    else if (Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(recipe.WeaponId))
                    {
                        ((MenuRecipeElement)_elements[i]).SetIcon(
                            Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(recipe.WeaponId).IconFocusName,
                            Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(recipe.WeaponId).IconDefocusName
                            );
                    }
                    else
                    {
                        throw new ArgumentException(recipe.WeaponId);
                    }
                }
                else
                {
                    ((MenuRecipeElement)_elements[i]).HideIcon();
                }

                ((MenuRecipeElement)_elements[i]).HideCount();

                ((MenuRecipeElement)_elements[i]).SetId(recipe?.RecipeId);
            }

            return base.RefreshElements();
        }
    }
}
