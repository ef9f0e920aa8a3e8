/*
 * Declares two enums: export status codes where SUCCESS is 0 and each failure is negative, and an
 * eleven-member JSONType numbered 0 to 10 by position.
 */
namespace Diva.Export
{
    public enum ExportStatus
    {
        INVALID_DATA = -6,
        EXPORT_FAILED = -5,
        DATA_RETRIEVAL_ISSUE = -4,
        INVALID_FILE = -3,
        INVALID_NUMBER_OF_CHANNELS = -2,
        FILE_DOES_NOT_EXIST = -1,
        SUCCESS = 0,
    }

    public enum JSONType
    {
        VisualizationParameters,
        TransferFunction1D,
        Ruler,
        Counter,
        Selector,
        Tagger,
        Spline,
        Clipper,
        Profiler,
        TransferFunction2F,
        Volumetry
    }
}
