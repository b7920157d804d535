/*
 * Lists the annotation formats; CGM is its only member.
 */
namespace AvDLL
{
    public enum AnnotationType
    {
        CGM
    }
}
