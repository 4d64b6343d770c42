/*
 * Reuses SpawnEnemy unchanged under its own action name and tooltip.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("トラップをスポーンする")]
    public class SpawnTrap : SpawnEnemy
    {
    }
}
