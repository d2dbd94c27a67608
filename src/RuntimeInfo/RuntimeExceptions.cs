/*
 * Carries errors and text messages from anywhere in the program to whoever subscribed to the two
 * static events, without the raiser knowing who listens. RaiseException wraps the exception and
 * RaiseMessage wraps each string in an event-args object whose constructor rejects null. With no
 * subscriber attached, both raise methods return without doing anything.
 */
using System;

namespace FenraLia.RuntimeInfo
{
    public class ExceptionEventArgs : EventArgs
    {
        private readonly Exception errorException;
        
        public Exception ErrorException
        {
            get
            {
                return errorException;
            }
        }

        /// <summary>
        /// Rejecting null here means handlers can read ErrorException without checking it.
        /// </summary>
        public ExceptionEventArgs(Exception errorException)
        {
            if (errorException == null)
            {
                throw new ArgumentNullException("errorException");
            }

            this.errorException = errorException;
        }
    }

    public class MessageEventArgs : EventArgs
    {
        private readonly String message;

        public String Message
        {
            get
            {
                return message;
            }
        }

        public MessageEventArgs(String message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            this.message = message;
        }
    }

    public class RuntimeExceptions
    {
        public static event EventHandler<ExceptionEventArgs> WriteException;
        public static event EventHandler<MessageEventArgs> WriteMessage;

        /// <summary>
        /// The args object is built only when a handler is attached, so a null exception throws
        /// ArgumentNullException only in that case and is ignored otherwise.
        /// </summary>
        public static void RaiseException(object sender, Exception e)
        {
            if (WriteException != null)
            {
                WriteException(sender, new ExceptionEventArgs(e));
            }
        }

        /// <summary>
        /// Raises one event per string, in array order; a null entry throws at that point, after
        /// the earlier entries have already been delivered.
        /// </summary>
        public static void RaiseMessage(object sender, params string[] messages)
        {
            if (WriteMessage != null)
            {
                foreach (var message in messages)
                {
                    WriteMessage(sender, new MessageEventArgs(message));
                }
            }
        }
    }
}
