/// <summary>
/// 車の色設定のインターフェイス
/// </summary>
public interface IColorable
{
	/// <summary>
	/// Paint-related getters: dirt amount, camouflage flag, chassis id, colour index.
	/// </summary>
	float GetDirt();
	bool IsCamouflagePaint();
	string GetChassisId();
	int GetColorIndex();
}
