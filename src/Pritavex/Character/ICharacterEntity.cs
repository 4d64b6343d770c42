namespace Pritavex.Character
{
	/// <summary>
	/// Two ids: one for the catalogue definition, one for this entity.
	/// </summary>
	public interface ICharacterEntity
	{
		/// <summary>
		/// キャラクターカタログのジェネレータ名を取得.
		/// </summary>
		string DefineId{ get; }


		/// <summary>
		/// このキャラクターのエンティティID.
		/// </summary>
		string EntityId{ get; }
	}
}
