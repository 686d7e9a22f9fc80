/*
 * Gives WPF pages a message base: each send overload builds or passes on a Message and calls
 * handleMessage directly, on the caller's thread, before returning.
 */
using DirCleaner.handler;
using System.Windows.Controls;


namespace DirCleaner.pages
{
    public abstract class AbstractPage:Page,MessageHandler
    {
        public AbstractPage()
        {
        }
        public void sendMessage(Message message)
        {
            handleMessage(message);
        }

        public void sendMessage(int what, object data)
        {
            Message message = new Message();
            message.what = what;
            message.data = data;
            handleMessage(message);
        }

        /// <summary>
        /// Leaves data unset and goes through sendMessage(Message), so it ends in the same
        /// handleMessage call.
        /// </summary>
        public void sendEmptyMessage(int what)
        {
            Message message = new Message();
            message.what = what;
            sendMessage(message);
        }

        /// <summary>
        /// Ignores every message by default; subclasses override it and switch on what.
        /// </summary>
        public virtual void handleMessage(Message message)
        {
            
        }
    }
}
