/*
 * Defines a 48-member integer enum of event codes and a converter from shortcut keys to that enum.
 */
using System;

namespace Game2
{
	public static class EventCodes
	{
		[Serializable]
		public enum EventCode: int
		{
			/// <summary>
			/// No member has an explicit value, so they are numbered 0 to 47 in declaration order.
			/// </summary>
			Code0,
			Code1,
			Code2,
			Code3,
			Code4,
			Code5,
			Code6,
			Code7,
			Code8,
			Code9,
			Code10,
			Code11,
			Code12,
			Code13,
			Code14,
			Code15,
			Code16,
			Code17,
			Code18,
			Code19,
			Code20,
			Code21,
			Code22,
			Code23,
			Code24,
			Code25,
			Code26,
			Code27,
			Code28,
			Code29,
			Code30,
			Code31,
			Code32,
			Code33,
			Code34,
			Code35,
			Code36,
			Code37,
			Code38,
			Code39,
			Code40,
			Code41,
			Code42,
			Code43,
			Code44,
			Code45,
			Code46,
			Code47,
		}


		/// <summary>
		/// Converts with a cast and no table, so the code is picked by the key's numeric value.
		/// </summary>
		public static EventCodes.EventCode ToEventCode(Core.ShortcutKey key)
		{
			return (EventCodes.EventCode)key;
		}
	}
}
