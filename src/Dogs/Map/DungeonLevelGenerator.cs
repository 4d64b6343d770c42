/*
 * Records the generator as the active level once its base Start has run, and IsGenerated reports
 * whether any instance has done so. Start logs an error when the scene holds other than exactly
 * one generator, yet still generates.
 */
using UnityEngine;
using LevelGenerator.Scripts;
using Garvaren.Core;
using LevelGenerator.Scripts.Grid;
using LevelGenerator.Scripts.Utilities;
using UnityEngine.AI;
namespace Dogs.Map
{
    public class DungeonLevelGenerator : LevelGenerator.Scripts.LevelGenerator
    {
        private static DungeonLevelGenerator _activeLevel;

        public static bool IsGenerated()
        {
            return (_activeLevel != null);
        }

        protected new void Start()
        {

            var allgenerators = FindObjectsOfType<LevelGenerator.Scripts.LevelGenerator>();
            if (allgenerators.Length != 1)
            {
                Debug.LogErrorFormat("must only one LevelGenerator.", allgenerators.Length);
            }


            base.Start();
            // Set after base.Start returns, so IsGenerated turns true only after generation has
            // run.
            _activeLevel = this;

        }
    }
}
