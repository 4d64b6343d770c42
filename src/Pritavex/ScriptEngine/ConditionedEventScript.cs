/*
 * Serializable data holding a function name, multi-line coodinate text and a nonExclusive flag.
 */
using System;

namespace Pritavex.ScriptEngine
{
	[Serializable]
	public class ConditionedEventScript	
	{
		public string functionName = "";

		[UnityEngine.TextAreaAttribute( 2, 10 )]
		public string coodinate = "";
		public bool nonExclusive = true;
	}
}
