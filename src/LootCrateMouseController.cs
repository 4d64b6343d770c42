/*
 * Toggles the sibling LootCrate when this object is clicked, ignoring clicks while it is opening
 * or closing.
 */
using UnityEngine;

[RequireComponent(typeof(LootCrate))]
public class LootCrateMouseController : MonoBehaviour {
	LootCrate _lootCrate;

	void Awake() {
		_lootCrate = GetComponent<LootCrate>();
	}

	void OnMouseDown() {
		if (_lootCrate.IsOpeningOrClosing()) { return; }

		if (_lootCrate.IsOpen()) {
			_lootCrate.Close();
		} else {
			_lootCrate.Open();
		}
	}
}
