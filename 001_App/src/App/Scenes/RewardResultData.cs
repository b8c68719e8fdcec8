/*
 * Data model holding a single Unit reward result.
 */
using App.Actions;
using Nodes;

namespace App.Scenes
{
    public sealed class RewardResultData : DataModel<RewardResultData>
    {
        public Unit rewardResult;
    }
}
