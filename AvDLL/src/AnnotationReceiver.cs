/*
 * Declares annotation event kinds and the callback that receives annotation data per event.
 */
namespace AvDLL
{

    public enum AnnotationEventType
    {
        ADD,
        UPDATING,
        UPDATED,
        DELETED,
        ALL_DELETED
    }

    public interface IAnnotationReceiver
    {
        void Receive(AnnotationEventType type, AnnotationData[] data);
    }
}
