namespace Diva.Interface.TransferFunctionWidget
{
    // The absorption plot: a click adds an opacity point.
    public class AbsorptionCurveController : PlotController
    {
    }
}
