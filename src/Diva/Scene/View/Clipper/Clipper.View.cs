/*
 * PlaneColor keeps NONE at -1 below the contiguous colors 0 to 2.
 */
namespace Diva.Scene.View.Clipper
{
        public enum PlaneColor
        {
                NONE = -1,
                CYAN = 0,
                MAGENTA = 1,
                YELLOW = 2,
        }
}
