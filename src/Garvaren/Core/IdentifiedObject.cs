/*
 * Publishes its GameObject in IdentifiedObjectManager under a string id. Registration happens
 * either automatically in Awake from the serialized id or manually through Register. _registered
 * records whether this component made the entry, and Register and Unregister throw when called in
 * the wrong state.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garvaren.Core
{
[DisallowMultipleComponent]
[SelectionBase]
public class IdentifiedObject : MonoBehaviour
{
	[SerializeField]
	string _id = "";
	[SerializeField]
	bool _dontAutoRegister;

	bool _registered;


	// プロパティ
	public string Id { get {return _id;} }

	// イベントフック
	void Awake()
	{
		Auto();
	}

	void OnDestroy()
	{
		// Unregisters only if the manager still maps the id to this object, because a later
		// registration under the same id replaces the entry and must not be removed here.
		if (_registered && IdentifiedObjectManager.Get(Id) == gameObject) IdentifiedObjectManager.Unregister(Id);
	}


	// public

	public void Auto()
	{
		// Skipped when already registered, when auto-registration is turned off, or when the id is
		// empty.
		if (!_registered && !_dontAutoRegister && !string.IsNullOrEmpty(Id))
		{
			IdentifiedObjectManager.Register(Id, this.gameObject);
			_registered = true;
		}
	}

	public void Register(string id)
	{
		if (string.IsNullOrEmpty(id))
			throw new ArgumentException("<ERROR> null or empty.");
		if (_registered)
			throw new InvalidProgramException("<ERROR> already registered.");

		_id = id;
		IdentifiedObjectManager.Register(id, this.gameObject);
        _registered = true;
	}

	public void Unregister()
	{
		if (!_registered)
			throw new InvalidProgramException("<ERROR> not registered.");

		IdentifiedObjectManager.Unregister(_id);
		_registered = false;
	}

	public bool IsRegistered() { return _registered; }
}
}
