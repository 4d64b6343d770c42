/*
 * Opens or closes the sibling LootCrate on key presses, ignoring input while it is mid-transition.
 */
using UnityEngine;

[RequireComponent(typeof(LootCrate))]
public class LootCrateKeyController : MonoBehaviour {
	public KeyCode openKey = KeyCode.Space;
	public KeyCode closeKey = KeyCode.Space;

	LootCrate _lootCrate;

	void Awake() {
		_lootCrate = GetComponent<LootCrate>();
	}

	void Update() {
		// Presses during a transition are dropped, not queued.
		if (_lootCrate.IsOpeningOrClosing()) { return; }

		if (Input.GetKeyDown(openKey) && _lootCrate.IsClosed()) {
			_lootCrate.Open();
		}

		if (Input.GetKeyDown(closeKey) && _lootCrate.IsOpen()) {
			_lootCrate.Close();
		}
	}
}
