/*
 * An action menu entry holding a target reference, its TargetType and the list of already decided
 * targets, each set by its own setter. DecidedTarget exposes that same stored list as
 * IReadOnlyList, so whoever passed it in can still change it.
 */
using System.Collections.Generic;
using Pritavex.Battle;
using Pritavex.Master;

namespace Pritavex.UI
{
	public class ActionTargetElement : ActionMenuElement
	{
		private ReferenceHelper _target;

		private TargetType _targetType;

		private List<ReferenceHelper> _decidedTarget;

		public ReferenceHelper Target => _target;

		public TargetType TargetType => _targetType;

		public IReadOnlyList<ReferenceHelper> DecidedTarget => _decidedTarget;

		public void SetTarget(ReferenceHelper target)
		{
			_target = target;
		}

		public void SetTargetType(TargetType targetType)
		{
			_targetType = targetType;
		}

		public void SetDecidedTarget(List<ReferenceHelper> decidedTarget)
		{
			_decidedTarget = decidedTarget;
		}
	}
}
