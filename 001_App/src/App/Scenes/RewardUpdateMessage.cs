/*
 * Command message carrying the reward Slot; ScreenActionHandler dispatches it.
 */
using Hud;
using Models;

namespace App.Scenes
{
    public sealed class RewardUpdateMessage : CommandBase<RewardUpdateMessage>
    {
        public Slot Reward;
    }
}
