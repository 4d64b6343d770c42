/*
 * Main menu element that also stores the recipe id of its slot.
 */
namespace Pritavex.UI
{
    public class MenuRecipeElement : MainMenuElement
    {
        private string _id;
        public string RecipeId => _id;
        public void SetId(string id)
        {
            _id = id;
        }
    }
}
