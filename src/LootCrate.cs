using UnityEngine;

/// <summary>
/// A crate whose lid opens and closes over a short time; LootCrateKeyController and
/// LootCrateMouseController drive it.
/// </summary>
public class LootCrate : MonoBehaviour {
	enum State { Closed, Opening, Open, Closing }

	[SerializeField] float _duration = 0.5f;

	State _state = State.Closed;
	float _time;

	public bool IsOpen() { return _state == State.Open; }
	public bool IsClosed() { return _state == State.Closed; }
	public bool IsOpeningOrClosing() { return _state == State.Opening || _state == State.Closing; }

	public void Open() {
		if (_state != State.Closed) { return; }
		_state = State.Opening;
		_time = 0f;
	}

	public void Close() {
		if (_state != State.Open) { return; }
		_state = State.Closing;
		_time = 0f;
	}

	void Update() {
		if (!IsOpeningOrClosing()) { return; }
		_time += Time.deltaTime;
		if (_time >= _duration) {
			_state = _state == State.Opening ? State.Open : State.Closed;
		}
	}
}
