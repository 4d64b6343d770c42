using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// Holds the icon and text for an interact button guide; the methods are empty.
    /// </summary>
    public class InteractIconButtonGuide : MonoBehaviour
    {
        [SerializeField]
        private Image _buttonIcon = null;
        [SerializeField]
        private MenuText _buttonText = null;

        // Start is called before the first frame update
        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {

        }

        public void SetButtonGuide()
        {

        }
    }
}
