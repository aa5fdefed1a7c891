// Stand-in for UnityGameFramework's EventComponent: handlers by event id; Fire queues an event
// that is sent on the next Update, FireNow sends it at once.
using System;
using System.Collections.Generic;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    public sealed class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<KeyValuePair<object, GameEventArgs>> queued = new Queue<KeyValuePair<object, GameEventArgs>>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (!handlers.TryGetValue(id, out List<EventHandler<GameEventArgs>> list))
                handlers[id] = list = new List<EventHandler<GameEventArgs>>();
            // A handler that is already in the list is added again and then runs twice for each
            // event; the framework's event pool rejects a duplicate handler with an exception by
            // default.
            list.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (handlers.TryGetValue(id, out List<EventHandler<GameEventArgs>> list)) list.Remove(handler);
        }

        public void Fire(object sender, GameEventArgs e)
        {
            queued.Enqueue(new KeyValuePair<object, GameEventArgs>(sender, e));
        }

        public void FireNow(object sender, GameEventArgs e)
        {
            if (handlers.TryGetValue(e.Id, out List<EventHandler<GameEventArgs>> list))
                foreach (EventHandler<GameEventArgs> handler in list.ToArray()) handler(sender, e);
        }

        private void Update()
        {
            while (queued.Count > 0)
            {
                KeyValuePair<object, GameEventArgs> pair = queued.Dequeue();
                FireNow(pair.Key, pair.Value);
            }
        }
    }
}
