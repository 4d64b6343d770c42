/*
 * Draws drops for an item supplier from master data. LotDropCount picks how many weighted draws to
 * make, and LotDropItem adds the guaranteed lots, then draws weighted lots without replacement.
 * AddId expands a bracketed count such as "[1-3]" into repeated ids. Supply moves ids starting
 * with "GOLD-" into a gold total through DropGold and returns the rest as item ids. An unknown
 * supplier id yields zero gold and no items.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

namespace Dogs.Core
{
	public static class ItemSupplier
	{
		/// <summary>
		/// ドロップアイテムの抽出
		/// </summary>
		/// <param name="itemSupplierId"></param>
		/// <param name="gold"></param>
		/// <param name="lotIds"></param>
		/// <param name="dryRun"></param>
		/// <param name="extraDropCountCoefficient"></param>
		public static void Supply( string itemSupplierId, out int gold, out string[] lotIds, bool dryRun = false, float extraDropCountCoefficient = 1.0f )
		{
			Dogs.Master.MmItemSupplier.Param supplier;
			//	アイテム供給者のIdが存在しないなら回収して無かった事にしておく
			//	※データ側で間違いが有った時にゲームが止まるのは不味い。
			try
			{
				// A missing supplier id is caught below instead of stopping the game on bad data.
				supplier = MasterManager.ItemSuppliers.Find( itemSupplierId );
			}
			catch( Garvaren.Master.IdNotFoundException )
			{
				//	落してません。
				gold	= 0;
				lotIds	= new string[]{ };
				return;
			}


			//============================================================
			//	アイテム調査
			//============================================================
			List< string > returnStringArray	= new List< string >();
			int returnGold = 0;

			//ドロップ個数決定.
			int lotDropCount = LotDropCount( supplier, extraDropCountCoefficient );

			//ドロップアイテム決定.
			List< string > dropItems = new List< string >();
			// An id holding more than one bracket group makes GetCount throw ArgumentException,
			// and that exception leaves Supply.
			dropItems.AddRange( LotDropItem( supplier, lotDropCount ) );
			foreach (var curDrop in dropItems)
			{
				//生成アイテムがゴールドの場合はドロップゴールドに加算する.
				if( curDrop.StartsWith( "GOLD-" ) )
				{
					// Gold ids are summed, so two gold drops of 100 and 50 give 150.
					returnGold += DropGold(curDrop);
				}
				else
				{
					returnStringArray.Add(curDrop);
				}
			}

			//============================================================
			//	抽出アイテム結果
			//============================================================
			gold		= returnGold;
			lotIds		= returnStringArray.ToArray();
		}


		//================================================================
		/*!
			\fn Supply
			\brief アイテム供給
			\param itemSupplierId	アイテムサプライヤId
			\return ---
		*/
		public static void Supply( string itemSupplierId )
		{
			int		gold;
			string[]	lotIds;
			// Draws with a coefficient of 1.0; the results stay in these locals.
			Supply( itemSupplierId, out gold, out lotIds, false, 1.0f );
		}

		/// <summary>
		/// ロット内抽選回数を決める
		/// </summary>
		/// <param name="supplier"></param>
		/// <param name="extraCoefficient"></param>
		/// <returns></returns>
		private static int LotDropCount( Dogs.Master.MmItemSupplier.Param supplier, float extraCoefficient )
		{

			int total = 0;
			//	全体の重みを計算しておく
			for(int k = 0; k < supplier.CountRates.Count; k++ )
			{
				// Float rates are truncated to int, so a rate of 2.7 counts as 2.
				total += (int)supplier.CountRates[k];
			}
			//	シャッフルする。 extraCoefficientが1.0以上の場合、増加席が排出される。
			//	一枠しかない場合は 0


			int	lotId		= (int)Mathf.Clamp( UnityEngine.Random.Range( 0, total) * extraCoefficient, 0.0f, total-1 ) ;
			int	rate		= 0;
			int	sum			= 0;
			int	lotDropCount;
			for(lotDropCount = 0; lotDropCount < supplier.CountRates.Count; lotDropCount++ )
			{
				rate	= (int)supplier.CountRates[lotDropCount];
				sum		+= rate;
				if( lotId < sum )
					break;
			}

			// The returned index is the number of draws; an empty CountRates gives 0.
			return lotDropCount;
		}

		/// <summary>
		/// ロットの提供
		/// </summary>
		/// <param name="supplier"></param>
		/// <param name="dropCount"></param>
		/// <returns></returns>
		private static List<string>  LotDropItem( Dogs.Master.MmItemSupplier.Param supplier, int dropCount )
		{
			List< string > listByItemLot = new List< string >();

			List< Dogs.Master.MmItemSupplier.ItemLot >	itemLotList = new List< Dogs.Master.MmItemSupplier.ItemLot >();
			//	それぞれのitemLotに抽選枠を配分
			foreach( var itemLot in supplier.ItemLots )
			{
				float lotRate = itemLot.LotRate;
				//	抽選枠が無効なら確定供給枠に。
				if( lotRate <= 0.0f )
				{
					// Lots with a rate of 0 or less bypass the draw and always drop, expanded by
					// their bracket count.
					AddId( ref listByItemLot, itemLot.ItemId );	//	[4]とか処理する。0-9なら大丈夫
				}
				else
				{
					itemLotList.Add( itemLot );
				}
			}

			int	total = 0;
			{
				//	全体の重みを計算しておく
				for(int k = 0; k < itemLotList.Count; k++ )
				{
					total += (int)itemLotList[k].LotRate;
				}
			}

			for( int	i = 0; i < dropCount; i++ )
			{
				//	抽選枠が無くなったら終了
				if( itemLotList.Count <= 0 )
				{
					break;
				}

				//	残った抽選枠内で比率に従って排出
				int  lotId = UnityEngine.Random.Range( 0 , total);
				int  rate  = 0;
				int  sum   = 0;

				for( int	k = 0; k < itemLotList.Count; k++ )
				{
					rate = (int)itemLotList[k].LotRate;
					sum	 += rate;
					if( lotId < sum )
					{
						AddId( ref listByItemLot ,itemLotList[k].ItemId);

						//	排出した物を除去する
						total -= rate;
						itemLotList.RemoveAt(k);
					
						break;
					}
				}
			}
			return listByItemLot;
		}

		private static void AddId( ref List< string > list, string src )
		{
					int min;
					int max;
					// Returns the repeat count and replaces src with the id stripped of its
					// bracket group.
					int count = GetCount( src, out src, out min, out max, "\\[", "\\]", "-" );
					for( int k = 0; k < count; k++ )
					{
						//	リストにid名を追加
						list.Add( src );
					}
		}

		private static int GetCount( string src, out string id, string l, string r, string sep )
		{
			int	min;
			int max;
			return GetCount( src, out id, out min, out max, l, r, sep );
		}

		/// <summary>
		/// Builds a pattern such as \[[\d-]+\] from the delimiters. No match gives the id unchanged
		/// with a count of 1; exactly one match gives a random count within the range; more matches
		/// throw ArgumentException.
		/// </summary>
		private static int GetCount( string src, out string id, out int min, out int max, string l, string r, string sep )
		{
			//	記号[1-3]形式で、正規表現検索
			string regex;
			regex = l + @"[\d"+sep+@"]+" + r;
			MatchCollection matchs = Regex.Matches( src, regex );

			//	なし
			if( matchs.Count == 0 )
			{
				id  = src;
				min = 1;
				max = 1;
				return 1;
			}
			if(matchs.Count == 1 )
			{
				// The split always uses '-', whatever sep is. "[1-3]" becomes "[1" and "3]", and
				// the delimiters are then stripped from each end.
				string[] nums = matchs[0].Value.Split ( new Char[]{'-'} );
				// 分割数
				try
				{
					//	レンジの値によって異なる
					switch(nums.Length)
					{
						//	一つだけ[5]など
						case 1:
							min = int.Parse( Regex.Replace( Regex.Replace( nums[0], "^"+l, "" ), r+ "$", "" ) );
							max = min;
							break;

						//	二つの時は、[1-5]など
						case 2:
							min = int.Parse( Regex.Replace( nums[0], "^"+l, "" ) );
							max = int.Parse( Regex.Replace( nums[1],	 r+ "$", "" ) );
							break;

						//	指定が有るが、不明値だったら発生源に戻しておけ
						default:
							throw new System.ArgumentException(string.Format( "src='{0}'", src ) );
					}

					//	値の上限 - 下限が不正/エラーだったら
					if( min > max || min < 1 || max < 1 )
					{
						// A reversed or non-positive range, such as [5-2] or [0], is rejected here
						// and then falls back to a count of 1.
						throw new System.ArgumentException(string.Format( "src='{0}'", src ) );
					}

				}catch (System.Exception)
				{
					//	エラーは間違いなので[]記号を無視して元の値を返しておこう
					min = 1;
					max = 1;
				}

				//	記号を除いた文字列と、出現回数を返す
				id = src.Replace( matchs[0].Value, "" );
				// The upper bound of Random.Range is exclusive for ints, so max + 1 makes max
				// reachable. Example: [1-3] gives 1, 2 or 3.
				return UnityEngine.Random.Range( min, max + 1 );
			}
			else
			{
				throw new System.ArgumentException(string.Format( "src='{0}'", src ) );
			}
		}





		/// <summary>
		/// 金額書式は "GOLD-" 以下をIDとみなして検査をしない。
		/// そのために前方検索で、GOLDで検索できるように、記述ミスは起こさないこと○
		/// "GOLD-100"
		/// "GOLD-100-300"
		/// </summary>
		/// <param name="item"></param>
		/// <returns>ドロップしたgold値で返す</returns>
		static int DropGold(string item)
		{
			//	文字列を "-" で区切ってLengthで切り替え
			string[] items = item.Split ( new Char[]{'-'} );
			int    num=0;
			try
			{
				if(items.Length == 2)
				{
					// "GOLD-100" splits into two parts and yields 100.
					num = int.Parse(items[1]);
				}
				else
				{
					int min=int.Parse(items[1]);
					int max=int.Parse(items[2]);
					// "GOLD-100-300" yields a value from 100 to 300 inclusive.
					num = UnityEngine.Random.Range( min, max + 1 );
				}
			}catch (System.Exception)
			{
			}

			// Any parse failure, for example "GOLD-abc" or "GOLD-", is caught and leaves the
			// amount at 0.
			return num;
		}
	}
}
