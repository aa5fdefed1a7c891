/*
 * Dislike callbacks: a selection with an integer, string and enforce flag, cancel, or show.
 */
namespace FenvaDex.Union
{
    public interface IDislikeInteractionListener
    {
        void OnSelected(int var1, string var2, bool enforce);
        void OnCancel();
        void OnShow();
    }
}
