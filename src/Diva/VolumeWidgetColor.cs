/*
 * Holds shared tints for volume list widgets: DIVA blue at 0.1 alpha when resting and 0.5 when
 * clicked, and DIVA grey at 0.5 alpha on hover. All three are built from Constants when the class
 * is first used.
 */
using UnityEngine;

namespace Diva
{
    namespace Interface
    {
        namespace VolumeListWidget
        {
            public class VolumeWidgetColor
            {
                public static Color _initial = new Color(Constants.DIVA_BLUE.r, Constants.DIVA_BLUE.g, Constants.DIVA_BLUE.b, 0.1f);
                public static Color _hover = new Color(Constants.DIVA_GREY.r, Constants.DIVA_GREY.g, Constants.DIVA_GREY.b, 0.5f);
                public static Color _clicked = new Color(Constants.DIVA_BLUE.r, Constants.DIVA_BLUE.g, Constants.DIVA_BLUE.b, 0.5f);
            }
        }
    }
}
