/*
 * A menu list element that holds the travel point ID that MainMenuTravelCategory assigns to it,
 * readable through TravelPointId.
 */
namespace Pritavex.UI.MainMenu
{
    public class MainMenuTravelElement : MainMenuElement
    {
        private string _travelPointId;

        /// <summary>
        /// 地点ID
        /// </summary>
        public string TravelPointId
        {
            get { return _travelPointId; }
        }

        /// <summary>
        /// エンティティの設定
        /// </summary>
        public void SetEntity(string id)
        {
            _travelPointId = id;
        }
    }
}
