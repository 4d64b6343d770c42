/*
 * A map marker. On Activate it shows its name panel with a scale ease from zero to one and eases
 * the icon; on Deactivate it hides the panel and eases the icon again. _active ignores repeated
 * calls, and StopAllCoroutines cancels an ease still running from the other call.
 */
using EasingLerps;
using TMPro;
using UnityEngine;

namespace Pritavex.UI
{
	public class WorldMapSymbol : MonoBehaviour
	{
		private static readonly float ICON_DURATION = 0.15f;
		private static readonly float PANEL_DURATION = 0.3f;
	
		[SerializeField] private GameObject _icon;
		[SerializeField] private GameObject _panel;
		[SerializeField] private TextMeshProUGUI _name;

		private bool _active;

		private void Start()
		{
			_panel.SetActive(false);
		}

		public void Initialize(string name)
		{
			// One string names both the GameObject and its label.
			gameObject.name = name;
			_name.text = name;
		}
		
		public void Activate()
		{
			if (_active)
			{
				return;
			}
			_active = true;

			StopAllCoroutines();
			StartCoroutine(Easing.Scale(_icon.transform, 
				Easing.EaseFunc.Expo, 
				Easing.EaseType.EaseOut, 
				Vector3.one, 
				Vector3.one, 
				ICON_DURATION));
			_panel.SetActive(true);
			StartCoroutine(Easing.Scale(_panel.transform, 
				Easing.EaseFunc.Expo, 
				Easing.EaseType.EaseOut, 
				Vector3.zero, 
				Vector3.one, 
				PANEL_DURATION));
		}
		
		public void Deactivate()
		{
			if (!_active)
			{
				return;
			}
			_active = false;
			
			StopAllCoroutines();
			StartCoroutine(Easing.Scale(_icon.transform, 
				Easing.EaseFunc.Expo, 
				Easing.EaseType.EaseOut, 
				Vector3.one * 2, 
				-Vector3.one, 
				ICON_DURATION));
			_panel.SetActive(false);
		}
		
	}
}
