/*
 * Declares SelectorSize, whose uint values rise by 15 from Small (10) to ExtraExtraLarge (70).
 */
namespace Diva.Scene.Interact.Selector
{
        public enum SelectorSize : uint
        {
                Small = 10,
                Medium = 25,
                Large = 40,
                ExtraLarge = 55,
                ExtraExtraLarge = 70,
        }
}
