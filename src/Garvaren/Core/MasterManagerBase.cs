/*
 * Loads master-data ScriptableObjects from Resources once and exposes them through a single static
 * instance.
 */
using UnityEngine;

using Garvaren.Master;

namespace Garvaren.Core
{
public abstract class MasterManagerBase
{
	protected static MasterManagerBase s_instance;
	[SerializeField]
	protected MmFlag _flag;

	protected abstract string GetResourcesDir ();
	protected abstract void LoadCustomMasterData ();

	public static bool IsLoaded ()
	{
		return s_instance != null;
	}

	protected static T GetInstance<T> () where T : MasterManagerBase
	{
		return (T)s_instance;
	}

	public static MmFlag Flags {
		get { return GetInstance<MasterManagerBase>()?._flag; }
	}

	/// <summary>
	/// GetResourcesDir and LoadCustomMasterData run inside this constructor, before the subclass
	/// constructor body, so they can rely only on field initializers. Because s_instance is
	/// assigned last, IsLoaded turns true only after loading finishes.
	/// </summary>
	public MasterManagerBase ()
	{
		s_instance = null;	// 先にnull代入しないと、GetInstance<T>()がnull判定されない。
		LoadAll ();
		s_instance = this;	// 最後に代入する。
	}

	void LoadAll ()
	{
		Load ("MmFlag", ref _flag);
		LoadCustomMasterData ();
	}

	protected U Load<U> (string name, ref U data) where U : ScriptableObject
	{
		// Loads only while the field is still null. A missing asset leaves it null, and an asset
		// of another type makes the cast throw.
		if (data == null) {
			var obj = Resources.Load<ScriptableObject> (GetResourcesDir () + name);
			if (obj != null) {
				data = (U)obj;
			}
		}
		return data;
	}
}
}
