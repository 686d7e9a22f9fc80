/*
 * Declares the contracts pages use to pass results: a Message pairs an int code with any payload,
 * and the enums supply such codes.
 */
namespace DirCleaner.handler
{
    public class Message
    {
        public int what;
        public object data;
    }

    public interface MessageHandler
    {
        void handleMessage(Message message);
    }

    public interface FastCleanCallBack
    {
        void onFinish(int what, object data);
    }

    public enum Status
    {
        addFile = 0,
        scanDone = 1
    }

    /// <summary>
    /// Result codes a page reports through FastCleanCallBack.onFinish.
    /// </summary>
    public enum IndexType
    {
        bigFile = 13
    }
}
