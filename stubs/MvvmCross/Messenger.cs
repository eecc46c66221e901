// Stand-in for the MvvmCross Messenger plugin (package MvvmCross.Plugin.Messenger, which NuGet does not
// serve here): publish/subscribe by message type, with weak subscriptions (alive while their token is
// referenced) and strong ones.
namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        /// <summary>
        /// MvxMessage in MvvmCross throws ArgumentNullException for a null sender; this stub
        /// accepts null.
        /// </summary>
        protected MvxMessage(object sender) => Sender = sender;

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;
        // Keeps the delivery action alive for a weak subscription as long as the token is referenced.
        private readonly object _deliveryAction;

        public MvxSubscriptionToken(Guid id, Action unsubscribe, object deliveryAction)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            _deliveryAction = deliveryAction;
        }

        public Guid Id { get; }

        public void Dispose() => _unsubscribe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, Dictionary<Guid, Func<object, bool>>> _subscriptions = new();
        private readonly object _lock = new();

        /// <summary>
        /// The tag is ignored in this stub. MvvmCross keeps it so subscriptions can be queried by
        /// tag.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            var id = Guid.NewGuid();
            Func<object, bool> deliver;
            if (reference == MvxReference.Strong)
            {
                deliver = message => { deliveryAction((TMessage)message); return true; };
            }
            else
            {
                var weak = new WeakReference<Action<TMessage>>(deliveryAction);
                deliver = message =>
                {
                    if (!weak.TryGetTarget(out var action)) return false;
                    action((TMessage)message);
                    return true;
                };
            }

            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                    _subscriptions[typeof(TMessage)] = byId = new();
                byId[id] = deliver;
            }
            return new MvxSubscriptionToken(id, () => Unsubscribe<TMessage>(id), deliveryAction);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
            => Unsubscribe<TMessage>(subscriptionToken.Id);

        private void Unsubscribe<TMessage>(Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                    byId.Remove(id);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<KeyValuePair<Guid, Func<object, bool>>> targets;
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                    return;
                targets = byId.ToList();
            }

            foreach (var target in targets)
            {
                // A weak subscription whose action has been collected is dropped.
                if (!target.Value(message))
                    Unsubscribe<TMessage>(target.Key);
            }
        }
    }
}
