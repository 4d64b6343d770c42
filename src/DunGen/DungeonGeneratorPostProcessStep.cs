/*
 * Holds a callback that takes the DungeonGenerator, together with a phase and an integer priority;
 * the struct only stores these and orders nothing itself.
 */
using System;

namespace DunGen
{
	public struct DungeonGeneratorPostProcessStep
	{
		public Action<DungeonGenerator> PostProcessCallback;
		public PostProcessPhase Phase;
		public int Priority;

		public DungeonGeneratorPostProcessStep(Action<DungeonGenerator> postProcessCallback, int priority, PostProcessPhase phase)
		{
			this.PostProcessCallback = postProcessCallback;
			this.Priority = priority;
			this.Phase = phase;
		}
	}
}
