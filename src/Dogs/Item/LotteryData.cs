/*
 * Bundles one item lottery for display: the lot id, its base-item lottery record, the mod-lottery
 * records for each slot, and the public names of the base-item candidates, which are resolved once
 * in the constructor in ItemLots order. All properties are set only inside the class.
 */
using Dogs.Master;

namespace Dogs.Item
{
    public class LotteryData
    {
        public LotteryData(string lotId, MmBaseItemLottery.Param baseItemLot, MmModLottery.Param[] modLots)
        {
            this.LotId = lotId;
            this.BaseItemLot = baseItemLot;
            this.ModLots = modLots;
            {
                int length = baseItemLot.ItemLots.Count;
                BaseItemNames = new string[length];
                for (int i = 0; i < length; i++)
                {
                    BaseItemNames[i] = (string)Dogs.Core.MasterManager.Items.Find(baseItemLot.ItemLots[i].ItemId).PublicName;
                }
            }
        }

        public string LotId { get; private set; }

        public MmBaseItemLottery.Param BaseItemLot { get; private set; }
        public string[] BaseItemNames { get; private set; }

        public MmModLottery.Param[] ModLots { get; private set; }
    }
}
