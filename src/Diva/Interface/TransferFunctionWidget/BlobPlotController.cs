namespace Diva.Interface.TransferFunctionWidget
{
    // The two-feature plot: a click adds a blob.
    public class BlobPlotController : PlotController
    {
    }
}
