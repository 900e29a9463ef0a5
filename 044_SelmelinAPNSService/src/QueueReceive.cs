/*
 * Mono's System.Messaging (MSMQ served by its RabbitMQ provider) throws on CanRead and never
 * raises ReceiveCompleted. On Mono, CanRead answers true and BeginReceive raises the handler from
 * the receive's own callback, receiving again after a failed receive; elsewhere both are the
 * queue's own. One file for 044 and 087 (compiled into both, in the global namespace).
 */
using System;
using System.Messaging;
using System.Reflection;

internal static class QueueReceive
{
    private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

    public static bool CanRead(MessageQueue queue)
    {
        return OnMono || queue.CanRead;
    }

    public static void BeginReceive(MessageQueue queue, ReceiveCompletedEventHandler handler)
    {
        if (!OnMono)
        {
            queue.BeginReceive();
            return;
        }
        queue.BeginReceive(MessageQueue.InfiniteTimeout, null, result =>
        {
            Message message;
            try
            {
                message = queue.EndReceive(result);
            }
            catch (MessageQueueException)
            {
                BeginReceive(queue, handler);
                return;
            }
            ReceiveCompletedEventArgs e = (ReceiveCompletedEventArgs)Activator.CreateInstance(typeof(ReceiveCompletedEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { queue, result }, null);
            typeof(ReceiveCompletedEventArgs).GetField("_message", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(e, message);
            handler(queue, e);
        });
    }
}
