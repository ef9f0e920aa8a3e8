namespace Diva.Interface.TransferFunctionWidget
{
    // The emission strip: a click adds a colour point.
    public class EmissionCurveController : PlotController
    {
    }
}
