/*
 * Keeps a static list of the currently enabled components of each derived type T, since each
 * closed generic type gets its own static fields. OnEnable and OnDisable update that list and mark
 * it dirty. GetAll rebuilds a snapshot array only when dirty and hands back the same array until
 * the next change.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace Garvaren.Core
{
public abstract class GetableAllEnabled<T> : MonoBehaviour where T : GetableAllEnabled<T> {
	// [Cache able garbage]
	/// (see) OnUpdateGetableAllEnabledArray
	public const string NAME_OF_UPDATE_METHOD = "OnUpdateGetableAllEnabledArray";

	static List<T> s_instances = new List<T>();
	static T[] s_cache;
	static bool s_dirty = true;

	public static bool IsDirty() => s_dirty;

	/// <summary>
	/// 最新のインスタンス配列を返却する。
	/// </summary>
	/// <returns></returns>
	public static T[] GetAll() {
		// 配列更新判定
		bool dirty = s_dirty;
		// 配列更新済みにする。
		s_dirty = false;
		// 配列に変更があったら更新する。
		if (dirty) {
			UpdateGetableAllEnabledArray();
		}
		// 状態を返却
		return s_cache;
	}

	/// <summary>
	/// staticメンバのGetAll用配列を更新します。
	/// </summary>
	public static void UpdateGetableAllEnabledArray() {
		// staticメンバ "s_cache" を更新してください。
		s_cache = s_instances.ToArray();

		// ..., かつ、OnUpdateGetableAllEnabledArray() というメソッドを発見しているなら、
		// 派生クラスにGetAll用配列が更新されたことを伝えます。
		var method = typeof(T).GetMethod (NAME_OF_UPDATE_METHOD, BindingFlags.Static | BindingFlags.NonPublic);
		if (method != null) {
			// Only a non-public static method with this name declared on T is found. It is invoked
			// with no arguments after every rebuild.
			method.Invoke(null, null);
		}
	}


	/// <summary>
	/// Overrides must call base, or the instance never enters or leaves the list.
	/// </summary>
	protected virtual void OnEnable()
	{
		s_instances.Add((T)this);
		s_dirty = true;
	}

	protected virtual void OnDisable()
	{
		s_instances.Remove((T)this);
		s_dirty = true;
	}
}
}
