/*
 * Receiver that gets both raw bytes and parsed KLV entries.
 */
namespace AvDLL
{
    public interface IParsedReceiver : IDataReceiver
    {
        void Receive(KLVData[] entries);
    }
}
