// Stand-in for StrangeIoC: the context's event dispatcher.
using System.Collections.Generic;
using strange.extensions.dispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.api;

namespace strange.extensions.dispatcher.api
{
	public interface IDispatcher
	{
		void Dispatch(object eventType);
	}
}

namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public interface IEvent
	{
	}

	public delegate void EventCallback(IEvent payload);

	public interface IEventDispatcher : IDispatcher
	{
		void AddListener(object eventType, EventCallback callback);
	}
}

namespace strange.extensions.dispatcher.eventdispatcher.impl
{
	public class TmEvent : IEvent
	{
	}

	public class EventDispatcher : IEventDispatcher
	{
		readonly Dictionary<object, List<EventCallback>> listeners = new Dictionary<object, List<EventCallback>>();

		public void AddListener(object eventType, EventCallback callback)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(eventType, out list))
			{
				listeners[eventType] = list = new List<EventCallback>();
			}
			if (!list.Contains(callback))
			{
				list.Add(callback);
			}
		}

		public void Dispatch(object eventType)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(eventType, out list))
			{
				return;
			}
			// The event carries no type or payload here, unlike StrangeIoC's TmEvent, which holds
			// the event type, the dispatcher and the data.
			var evt = new TmEvent();
			foreach (var callback in list.ToArray())
			{
				callback(evt);
			}
		}
	}
}
