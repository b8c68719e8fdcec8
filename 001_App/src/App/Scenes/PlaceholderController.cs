/*
 * Controller whose only member is an empty constructor; any behaviour it has is inherited from
 * DataModel<PlaceholderController>.
 */
using Algorithms;
using App.Views;
using Hud;
using App.Threading;
using App.Scenery;
using TutorialSteps;
using Handlers;
using Views;
using App.Actions;

namespace App.Scenes
{
    public sealed class PlaceholderController : DataModel<PlaceholderController>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlaceholderController()
        {
        }
    }
}
