/*
 * Gathers mod entities of given process types from bullet sources into arrays and sums their float
 * parameters. The Find methods fill the results array from index 0 and return how many entries are
 * valid. The other helpers run FindModOfType into a private shared buffer and add up the
 * parameters of the matches.
 */
using Dogs.Character;
using Dogs.Item;
using Dogs.Master;
using UnityEngine;

public static class ModUtils
{
	/// <summary>
	/// Both 100-entry arrays keep entries from earlier calls past the returned count, so readers
	/// must stop at that count.
	/// </summary>
	public static ModEntity[] SharedBuffer = new ModEntity[100];
	private static ModEntity[] s_innerSharedBuffer = new ModEntity[100];

	/// <summary>
	/// 指定したProcesTypeに対応するモッドを配列にして返す
	/// </summary>
	public static int FindModOfTypes(ref ModEntity[] results, IBulletSource source, params MmMod.ProcessType[] processTypes)
	{
		int resultCount = 0;
		// Results are grouped by process type in the order listed, then by mod order in the
		// source, so listing a type twice copies its mods twice.
		for (int i = 0; i < processTypes.Length; i++)
		{
			MmMod.ProcessType targetType = processTypes[i];
			for (int k = 0; k < source.Mods.Count; k++)
			{
				ModEntity mod = source.Mods[k];
				if (mod != null && mod.MmMod.ProcessType == targetType)
				{
					results[resultCount] = mod;
					resultCount++;
				}
			}
		}
		return resultCount;
	}

	/// <summary>
	/// 指定したProcesTypeに対応するモッドを配列にして返す
	/// </summary>
	public static int FindModOfType(MmMod.ProcessType processType, ref ModEntity[] results, params IBulletSource[] sources)
	{
		int resultCount = 0;

		for (int j = 0; j < sources.Length; j++)
		{
			if (sources[j] != null)
			{
				for (int k = 0; k < sources[j].Mods.Count; k++)
				{
					ModEntity mod = sources[j].Mods[k];
					if (mod != null && mod.MmMod.ProcessType == processType)
					{
						results[resultCount] = mod;
						resultCount++;
					}
				}
			}
		}
		return resultCount;
	}

	public static void GetParams_ADD_RATIO(MmMod.ProcessType addType, MmMod.ProcessType ratioType, out float add, out float percent, params IBulletSource[] sources)
	{
		// The ratio pass reuses the same buffer, so the add total has to be summed before the
		// second FindModOfType overwrites it.
		int result = FindModOfType(addType, ref s_innerSharedBuffer, sources);
		add = 0.0f;
		for (int i = 0; i < result; i++)
		{
			add += s_innerSharedBuffer[i].MmMod.GetFloatParam(0);
		}
		result = FindModOfType(ratioType, ref s_innerSharedBuffer, sources);
		percent = 0.0f;
		for (int i = 0; i < result; i++)
		{
			percent += s_innerSharedBuffer[i].MmMod.GetFloatParam(0);
		}
	}

	public static float GetParams_Sum(MmMod.ProcessType ratioType, int paramIndex, params IBulletSource[] sources)
	{
		int result = FindModOfType(ratioType, ref s_innerSharedBuffer, sources);
		float sum = 0.0f;
		for (int i = 0; i < result; i++)
		{
			sum += s_innerSharedBuffer[i].MmMod.GetFloatParam(paramIndex);
		}
		return sum;
	}

	/// <summary>
	/// 装備中アイテムの加算値をパーセント換算した値を返します。
	/// </summary>
	public static float GetParam_AddByPercentage(MmMod.ProcessType type, float baseValue, params IBulletSource[] sources)
	{
		int count = FindModOfType(type, ref s_innerSharedBuffer, sources);

		float totalPercent = 0.0f;
		for (int i = 0; i < count; i++)
		{
			ModEntity mod = s_innerSharedBuffer[i];
			totalPercent += mod.MmMod.GetFloatParam(0);
		}

		// Example: a base of 200 with mods giving 10 and 5 yields 200 × 15 / 100 = 30.
		return baseValue * totalPercent / 100f;
	}


}
