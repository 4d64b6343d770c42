/*
 * Serializable record of a functionName, a multi-line coodinate text and a nonExclusive flag that
 * defaults to true.
 */
using System;
using UnityEngine;

namespace Garvaren.ScriptEngine
{
	[Serializable]
	public class ConditionedEventScript
	{
		public string functionName = "";

		[TextArea(2, 10)]
		public string coodinate = "";

		public bool nonExclusive = true;
	}
}
