/*
 * Callback that receives a block of raw bytes.
 */
namespace AvDLL
{
    public interface IDataReceiver
    {
        void Receive(byte[] bytes);
    }
}
