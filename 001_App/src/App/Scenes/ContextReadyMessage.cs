/*
 * Message type with no members of its own; the Kind and DataSet that handlers read come from
 * CommandBase.
 */
using Hud;

namespace App.Scenes
{
    public sealed class ContextReadyMessage : CommandBase<ContextReadyMessage>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContextReadyMessage()
        {
        }
    }
}
