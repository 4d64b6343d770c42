/*
 * Read-only effect definition: an Id plus records naming an asset and a frame type.
 */
using System.Collections.Generic;

namespace Garvaren.Fx
{
	public interface IFxMaster
	{
		string Id { get; }

		IReadOnlyList<IFxRecord> FxRecords { get; }
	}

	public interface IFxRecord
	{
		string AssetName { get; }

		int FrameType { get; }
	}
}
