namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// The two-feature plot: a click adds a blob.
    /// </summary>
    public class BlobPlotController : PlotController
    {
    }
}
