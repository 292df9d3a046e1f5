/*
 * Consumers register for an opaque token and acknowledge the events the producer signals; events
 * announce both sides.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public interface ISynchronize
    {
        object RegisterConsumer();

        void UnregisterConsumer(object consumerId);

        void ConsumerHasConsumedEvent(object consumerId);

        void ProducerHasProducedEvent();

        event EventHandler EventConsumed;

        event EventHandler EventProduced;
    }
}
