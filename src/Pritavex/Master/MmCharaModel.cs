/*
 * Holds per-character-model display data, keyed by model id: an asset name, body and head scale
 * factors and two image names, all stored by the constructor and exposed read-only.
 */
using UnityEngine;

namespace Pritavex.Master
{ 
public class MmCharaModel : MasterData<MmCharaModel.Param>
{
	[System.Serializable]
	public class Param : IMasterDataParam
	{
		#region Property

		[SerializeField]
		private string _charaModelId;

		[SerializeField]
		private string _assetName;

		[SerializeField]
		private float _bodyScale;

		[SerializeField]
		private float _headScale;

		[SerializeField]
		private string _imageMenuTop;

		[SerializeField]
		private string _imageStatusTop;
		#endregion

		#region Getter
		/// <summary>
		/// Id and CharaModelId return the same field.
		/// </summary>
		public string Id { get { return _charaModelId; } }
		public string CharaModelId { get { return _charaModelId; } }
		public string AssetName { get { return _assetName; } }
		public float BodyScale { get { return _bodyScale; } }
		public float HeadScale { get { return _headScale; } }
		public string ImageMenuTop { get { return _imageMenuTop; } }
		public string ImageStatusTop { get { return _imageStatusTop; } }
		#endregion

		/// <summary>
		/// Values are stored as given with no checks, so a null name or a zero scale passes through
		/// unchanged.
		/// </summary>
		public Param(
			string charaModelId,
			string assetName,
			float bodyScale,
			float headScale,
			string imageMenuTop,
			string imageStatusTop
		)
		{
			_charaModelId = charaModelId;
			_assetName = assetName;
			_bodyScale = bodyScale;
			_headScale = headScale;
			_imageMenuTop = imageMenuTop;
			_imageStatusTop = imageStatusTop;
		}
	}
}
}
