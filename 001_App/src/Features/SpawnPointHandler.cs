/*
 * Listens for ReferenceAdded messages. When the target is a Placement, it asks
 * SpawnPointCalculator for one record per reference and dispatches a ViewPresentationRequest for
 * each record. The request uses the record's position, a prefab path formatted from the sprite
 * name, and the record's formatted path as legacy data.
 */
using App.Actions;
using App.Threading;
using App.Views;
using Configuration;
using Game2;
using Nodes;

namespace Features
{
	public sealed class SpawnPointHandler : ViewMediator<SpawnPointHandler>
	{
		private readonly SpawnPointCalculator calculator;

		public SpawnPointHandler(SpawnPointCalculator calculator)
		{
			this.calculator = calculator;
		}

		public override void Activate()
		{
			((Context<SpawnPointHandler>)this).B().Attach(this, new string[]
			{
				EventKey<ReferenceAdded>.BCc
			});
		}

		public override void HandleMessage(IMessage message)
		{
			bool isReference = message is ReferenceAdded;
			if (isReference)
			{
				ReferenceAdded referenceAdded = message as ReferenceAdded;
				// References to targets other than Placement produce no views.
				bool isPlacement = referenceAdded.Target is Placement;
				if (isPlacement)
				{
					// The references list is passed as the calculator's links, so the number of
					// requests equals the number of references.
					SpriteRecord[] records = this.calculator.CalculatePoints(referenceAdded.Target as Placement, referenceAdded.References);
					for (int i = 0; i < records.Length; i++)
					{
						SpriteRecord record = records[i];
						((Logging.Dispatcher)((Context<SpawnPointHandler>)this).B()).A(new ViewPresentationRequest
						{
							Position = record.Sprite,
							PrefabPath = string.Format(Text2.Messages2.hR(), record.SpriteName),
							LegacyData = record.SpritePath
						});
					}
				}
			}
		}
	}
}
