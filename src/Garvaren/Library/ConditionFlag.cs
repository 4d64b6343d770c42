/*
 * Pairs a flag name with an expected integer and checks arrays of these pairs against FlagManager.
 * AND needs every flag to match and stops at the first mismatch. OR needs one match and stops at
 * the first match.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.ResourceProviders;
using Garvaren.Core;

namespace Garvaren.Library
{
    [System.Serializable]
    public class ConditionFlag
    {
        public enum FlagType
        {
            AND,
            OR,
        }

        public string m_flagName;
        public int m_flagValue;
    
        public static bool CheckFlag(ConditionFlag[] flags, FlagType flagType)
        {
            // A null or empty array passes for both modes, including OR.
            if( flags == null || flags.Length==0 ) return true;

            switch( flagType )
            {
            case FlagType.AND:
                for( int i=0; i<flags.Length; ++i )
                {
                    var flag = flags[i];
                    if( FlagManager.GetIntegerFlag(flag.m_flagName) != flag.m_flagValue ) return false;
                }
                return true;

            case FlagType.OR:
                for( int i=0; i<flags.Length; ++i )
                {
                    var flag = flags[i];
                    if( FlagManager.GetIntegerFlag(flag.m_flagName) == flag.m_flagValue ) return true;
                }
                return false;
            }

            // Reached only for an enum value outside AND and OR.
            throw new ArgumentOutOfRangeException(nameof(flagType));
        }
    }    
}
