/*
 * Data model holding reward text, which starts as an empty string.
 */
using App.Actions;

namespace App.Scenes
{
    public class RewardTextData : DataModel<RewardTextData>
    {
        public string rewardText = string.Empty;
    }
}
