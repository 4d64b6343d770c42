/*
 * Holds character-model rows: a model id, an asset name, body and head scale factors, and two
 * image names. Param only stores the constructor arguments and returns them, with Id and
 * CharaModelId giving the same value.
 */
using System;
using UnityEngine;
using Garvaren.Master;

namespace Dogs.Master {
    
	public class MmCharaModel : MasterData<MmCharaModel.Param> {
		
		[Serializable]
		public class Param : IMasterDataParam {
			
			[SerializeField] private string _charaModelId;
			[SerializeField] private string _assetName;
			/// <summary>
			/// Both scale values are stored as supplied. Nothing here clamps them or defaults them
			/// to 1.
			/// </summary>
			[SerializeField] private float _bodyScale;
			[SerializeField] private float _headScale;
			[SerializeField] private string _imageMenuTop;
			[SerializeField] private string _imageStatusTop;
			

            public string Id{ get{ return this._charaModelId; } }

			public string CharaModelId { get { return this._charaModelId; } }
			public string AssetName { get { return this._assetName; } }
			public float BodyScale { get { return this._bodyScale; } }
			public float HeadScale { get { return this._headScale; } }
			public string ImageMenuTop { get { return this._imageMenuTop; } }
			public string ImageStatusTop { get { return this._imageStatusTop; } }
			

			/// <summary>
			/// Each argument maps one-to-one to a field, with no parsing or validation.
			/// </summary>
			public Param( string charaModelId, string assetName, float bodyScale, float headScale, string imageMenuTop, string imageStatusTop ) {
				this._charaModelId = charaModelId;
				this._assetName = assetName;
				this._bodyScale = bodyScale;
				this._headScale = headScale;
				this._imageMenuTop = imageMenuTop;
				this._imageStatusTop = imageStatusTop;
			}
		}
	}
}
