/*
 * Static helpers for random values, angles and distances on the horizontal plane, base-26 letter
 * codes, recursive layer and particle changes on transform hierarchies, and coroutines hosted on
 * throwaway GameObjects. The GameObject distance overloads look up a NavMeshAgent and pass it on
 * to the agent overloads, which subtract agent radii from a flattened distance. Async registers
 * each AsyncOperator in a shared static list so that StopAllAsyncOperations can stop and destroy
 * any that are still alive. GetRandomString draws its characters through NextSecureIndex, while
 * RandomUInt64 uses the shared System.Random.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Garvaren.Library;

namespace Garvaren.Library {

public static class Utils
{
	/// <summary>
	/// Shared non-cryptographic generator; in this class only RandomUInt64 reads it.
	/// </summary>
	static System.Random s_random = new System.Random();
	/// <summary>
	/// Cryptographic generator read by NextSecureIndex, so GetRandomString does not depend on
	/// s_random.
	/// </summary>
	static readonly RandomNumberGenerator s_secureRandom = RandomNumberGenerator.Create();
	/// <summary>
	/// 62 candidate characters: ten digits, then 26 lowercase letters, then 26 uppercase letters.
	/// </summary>
	readonly static string passwordChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// Each axis gets its own uniform offset: x in [-h, h], y in [-v, v], z in [-d, d].
    /// </summary>
    public static Vector3 MakePositionNoise( float h, float v, float d )
    {
		return ( Vector3.right * UnityEngine.Random.Range( -h, h ) ) + ( Vector3.up * UnityEngine.Random.Range( -v, v ) ) + ( Vector3.forward * UnityEngine.Random.Range( -d, d ) );
    }

	/// <summary>
	/// Signed angle in degrees between the vectors projected onto XZ; for example v1=(0,0,1) and
	/// v2=(1,0,0) give a cross product with y=1, so the result is +90, and the reverse order gives
	/// -90.
	/// </summary>
	public static float GetSignedAngleOnPlane( Vector3 v1, Vector3 v2 )
    {

		// Vector3 is a struct, so zeroing y here leaves the caller's vectors untouched.
		v1.Set(v1.x, 0, v1.z);
		v2.Set(v2.x, 0, v2.z);

		Vector3 axis = Vector3.Cross(v1, v2);
		return Vector3.Angle(v1, v2) * (axis.y < 0 ? -1 : 1);
	}

	/// <summary>
	/// Unsigned counterpart: returns a value in [0, 180] after dropping both y components.
	/// </summary>
	public static float GetAngleOnPlane( Vector3 v1, Vector3 v2 )
    {

		v1.y = 0;
		v2.y = 0;

		return Vector3.Angle( v1, v2 );
	}

	/// <summary>
	/// Difference between two headings, folded into [0, 180]: d1=350 and d2=-20 wrap to 350 and
	/// 340, giving 10, while d1=10 and d2=350 give 340, which folds to 20.
	/// </summary>
	public static float GetAngleOnPlane( float d1, float d2 )
	{
		float dif = Mathf.Abs( Mathf.Repeat( d1, 360 ) - Mathf.Repeat( d2, 360 ) );

		return dif > 180 ? 360 - dif : dif;
	}

    /// <summary>
    /// Returns exactly length characters, each picked with an unbiased secure index; a negative
    /// length makes the StringBuilder constructor throw.
    /// </summary>
    public static string GetRandomString(int length)
    {
		StringBuilder res = new StringBuilder( length );
		
		for( int i = 0; i < length; i++ ){
			int rnd = NextSecureIndex( passwordChars.Length );
			char c = passwordChars[ rnd ];
			res.Append( c );
		}

		return res.ToString();
    }

	/// <summary>
	/// Rejection sampling keeps the result uniform over 0..max-1; a max of 0 triggers a division by
	/// zero.
	/// </summary>
	static int NextSecureIndex( int max )
	{
		byte[] buffer = new byte[4];
		// limit is the largest multiple of max that fits in a uint; with max=62 it is 4294967292,
		// so only the four highest draws are redrawn and each remainder covers 69273666 values.
		uint limit = uint.MaxValue - ( uint.MaxValue % (uint)max );
		uint value;
		do {
			s_secureRandom.GetBytes( buffer );
			value = BitConverter.ToUInt32( buffer, 0 );
		} while( value >= limit );

		return (int)( value % (uint)max );
	}

	/// <summary>
	/// Builds a 64-bit value from eight random bytes; a zero draw recurses, so zero is never
	/// returned.
	/// </summary>
	public static ulong RandomUInt64()
	{
		byte[] buffer = new byte[8];
		s_random.NextBytes( buffer );

		ulong val = System.BitConverter.ToUInt64( buffer, 0 );
		return ( val == 0 ? RandomUInt64() : val );
	}

	/// <summary>
	/// Depth-first over the hierarchy, children before p itself, switching off looping on every
	/// ParticleSystem it finds.
	/// </summary>
	public static void StopParticleLoop( Transform p )
    {
		foreach( Transform child in p ){
			StopParticleLoop( child );
		}

		var prt = p.GetComponent<ParticleSystem>();
		if( prt != null ){
			prt.loop = false;
		}
	}

    /// <summary>
    /// Horizontal gap between the edges of the two agents: the centre distance on XZ minus both
    /// radii, which is negative when the radii overlap.
    /// </summary>
    public static float GetCharaToCharaDistance( NavMeshAgent chara1, NavMeshAgent chara2 )
    {
        Vector3 vector = chara2.transform.position - chara1.transform.position;
        return GetCharaToCharaDistance( chara1, chara2, vector );
    }

	/// <summary>
	/// Only the x and z of vector count, so its direction does not affect the result.
	/// </summary>
	public static float GetCharaToCharaDistance(NavMeshAgent chara1, NavMeshAgent chara2, Vector3 vector)
    {
		vector.y = 0;
		return vector.magnitude - ( chara1.radius + chara2.radius );
    }

	/// <summary>
	/// ProjectOnPlane with Vector3.up removes the vertical part; a null chara throws before any
	/// transform access.
	/// </summary>
	public static float GetPositionToCharaDistance(Vector3 position, NavMeshAgent chara)
    {
		if (chara == null)
		{
			throw new ArgumentNullException(string.Format("chara='{0}'", chara != null ? chara.gameObject.name : "(null)"));
		}

		Vector3 vector = position - chara.transform.position;
		vector = Vector3.ProjectOnPlane(vector, Vector3.up);

		return vector.magnitude - chara.radius;
	}

	/// <summary>
	/// Runs action on a new empty GameObject with an AsyncOperator and returns that operator, so
	/// callers can Cancel it. The operator leaves s_operators only when a non-null callback runs at
	/// the end; otherwise it stays listed until StopAllAsyncOperations.
	/// </summary>
	public static AsyncOperator Async( IEnumerator action, bool stopOnMapJump = true, UnityAction callback = null, string comment = "" )
	{
		var op = new GameObject().AddComponent<AsyncOperator>();
		s_operators.Add(op);

		// List removal comes before the user callback, inside the same try, and exceptions from
		// either are caught and discarded.
		op.StartCoroutine( op.Coroutine( action, () => {
			if (callback != null)
			{
				try
				{
					s_operators.Remove(op);
					callback();
				}
				catch (Exception)
				{
				}
			}
		}));

		return op;
	}

	/// <summary>
	/// Operators started by Async; entries may be destroyed objects, which compare equal to null.
	/// </summary>
	static List<AsyncOperator> s_operators = new List<AsyncOperator>(100);

	public class AsyncOperator : MonoBehaviour
	{
		/// <summary>
		/// Yielding the nested enumerator runs it to completion as a sub-coroutine before the
		/// callback runs and the host is destroyed.
		/// </summary>
		internal IEnumerator Coroutine(IEnumerator action, UnityAction callback)
		{
			yield return action;
			if (callback != null)
			{
				callback();
			}
			Destroy(this.gameObject);
		}

		/// <summary>
		/// Stops before the callback can run; the list entry remains and later reads as null.
		/// </summary>
		public void Cancel()
		{
			this.StopAllCoroutines();
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Stopped operators never run their callbacks, and the list is emptied afterwards.
	/// </summary>
	public static void StopAllAsyncOperations()
	{
		for (int i = 0; i < s_operators.Count; i++)
		{
			if (s_operators[i] != null)
			{
				s_operators[i].StopAllCoroutines();
				UnityEngine.Object.Destroy(s_operators[i].gameObject);
			}
		}
		s_operators.Clear();
	}

	/// <summary>
	/// Both objects must carry a NavMeshAgent; the first one without it raises
	/// InvalidOperationException naming that object.
	/// </summary>
	public static float GetCharaToCharaDistance(GameObject chara1, GameObject chara2)
	{
		var brain1 = chara1.GetComponent<NavMeshAgent>();
		if (brain1 == null)
		{
			throw new InvalidOperationException(string.Format("Argument 'chara1' must have CharacterBrainBase sub-class component. chara1='{0}'", chara1.gameObject.name));
		}

		var brain2 = chara2.GetComponent<NavMeshAgent>();
		if (brain2 == null)
		{
			throw new InvalidOperationException(string.Format("Argument 'chara2' must have CharacterBrainBase sub-class component. chara2='{0}'", chara2.gameObject.name));
		}

		return Utils.GetCharaToCharaDistance(brain1, brain2);
	}

	public static float GetPositionToCharaDistance(Vector3 position, GameObject chara)
	{
		if (chara == null)
		{
			throw new ArgumentNullException(string.Format("chara='{0}'", chara != null ? chara.gameObject.name : "(null)"));
		}

		var brain = chara.GetComponent<NavMeshAgent>();
		if (brain == null)
		{
			throw new InvalidOperationException(string.Format("Argument 'chara' must have CharacterBrainBase sub-class component. chara='{0}'", chara.gameObject.name));
		}

		return Utils.GetPositionToCharaDistance(position, brain);
	}

    /// <summary>
    /// Bijective base 26: 0 is A, 25 is Z, 26 is AA. For 27, val=1 gives B, then (27-1)/26-1=0
    /// gives A, so the result is AB.
    /// </summary>
    public static string ToBase26(int num )
    {
		int val = num % 26;

		var ret = ( (char)( 'A' + val ) ).ToString();
		if( num != val ){
			ret = ToBase26( ( ( num - val ) / 26 ) - 1 ) + ret;
		}

		return ret;
    }

	/// <summary>
	/// Letters are read from last to first, each worth (letter - 'A') times 26 to its position:
	/// "AB" gives 1 and "BA" gives 26.
	/// </summary>
	public static int ParseBase26(string base26)
	{

		int num = 0;

		var chars = base26.Reverse().ToArray();
		for (int i = 0; i < chars.Length; i++)
		{
			var letter = chars[i];
			int val = letter - 'A';
			num += val * (int)Math.Pow(26, i);
		}

		return num;
	}

	/// <summary>
	/// Children are processed before the exclusion check, so descendants of an excluded object
	/// still change layer.
	/// </summary>
	public static void SetLayer(Transform p, int layer, int[] excludes = null)
	{
		foreach (Transform child in p)
		{
			SetLayer(child, layer, excludes);
		}

		if (excludes != null)
		{
			for (int i = 0; i < excludes.Length; i++)
			{
				if (excludes[i] == p.gameObject.layer)
				{
					return;
				}
			}
		}

		p.gameObject.layer = layer;
	}
}

}
