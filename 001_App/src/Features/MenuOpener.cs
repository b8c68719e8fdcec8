/*
 * When activated, subscribes to event payloads and descriptor messages. When an event payload's
 * name equals the link event name, it sends a link request that carries the configured channel
 * key. Descriptor messages reach HandleMessage but lead to no action.
 */
namespace Features
{
	using System;
	using Logging;
	using Configuration;
	using Hud;
	using App.Threading;
	using App.Actions;
	using Messages;
	using Nodes;

	public sealed class MenuOpener : ViewMediator<MenuOpener>
	{
		#region 重写

		public override void Activate()
		{
			((Context<MenuOpener>)this).GetContext().Attach(this, new[] { EventKey<EventPayload>.Key, EventKey<DescriptorMessage>.Key });
		}

		public override void HandleMessage(IMessage o)
		{
			if (EventKey<EventPayload>.Key == ((IMessage)o).GetKey())
			{
				var _o = (EventPayload)o;
				// String.Compare returns 0 only for equal strings under the current culture,
				// case-sensitive.
				if (String.Compare(Text2.Messages2.LinkEventName(), _o.Name) == 0)
				{
					SendLinkRequest();
				}
			}
		}

		#endregion

		#region 方法

		/// <summary>
		/// 发送关联请求
		/// </summary>
		void SendLinkRequest()
		{
			((Context<MenuOpener>)this).GetTransform().Send(new LinkRequestMessage { linkToken = ConfigKeys.channelKey });
		}

		#endregion
	}
}
