// Stand-in for the maker's WUL window transitions: no animation is drawn, the chosen kind is only kept.
namespace WUL.Forms
{
    public enum WindowAnimateType
    {
        None,
        Blend
    }

    public class WindowTransition
    {
        public WindowAnimateType AnimateType { get; set; }
    }
}
