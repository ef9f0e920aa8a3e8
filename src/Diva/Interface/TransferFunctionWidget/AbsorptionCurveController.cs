namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// The absorption plot: a click adds an opacity point.
    /// </summary>
    public class AbsorptionCurveController : PlotController
    {
    }
}
