/*
 * Mono's System.Messaging (MSMQ served by its RabbitMQ provider) knows only the queues the process
 * has opened, throws on CanRead and GetMessageEnumerator2, and never raises ReceiveCompleted. On
 * Mono, Exists and CanRead answer true, the enumerator is the provider's own (it holds the messages
 * it has passed until it is disposed), and BeginReceive raises the handler from the receive's own
 * callback; elsewhere all of them are the queue's own.
 */
using System;
using System.Messaging;
using System.Reflection;

namespace PelmeVio
{
    internal static class QueueReceive
    {
        private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

        public static bool Exists(string path)
        {
            return OnMono || MessageQueue.Exists(path);
        }

        public static bool CanRead(MessageQueue queue)
        {
            return OnMono || queue.CanRead;
        }

        public static MessageEnumerator GetMessageEnumerator2(MessageQueue queue)
        {
#pragma warning disable 618
            return OnMono ? queue.GetMessageEnumerator() : queue.GetMessageEnumerator2();
#pragma warning restore 618
        }

        public static void BeginReceive(MessageQueue queue, ReceiveCompletedEventHandler handler)
        {
            if (!OnMono)
            {
                queue.BeginReceive();
                return;
            }
            // Without a timeout the receive waits for the next message: Mono calls no callback
            // for a receive that times out.
            queue.BeginReceive(MessageQueue.InfiniteTimeout, null, result => handler(queue,
                (ReceiveCompletedEventArgs)Activator.CreateInstance(typeof(ReceiveCompletedEventArgs),
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { queue, result }, null)));
        }
    }
}
