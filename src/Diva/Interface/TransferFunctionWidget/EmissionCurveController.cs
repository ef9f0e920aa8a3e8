namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// The emission strip: a click adds a colour point.
    /// </summary>
    public class EmissionCurveController : PlotController
    {
    }
}
