namespace Diva.IO
{
    /// <summary>
    /// Status codes of the brick accessors; callers return them cast to int, and failures are
    /// negative.
    /// </summary>
    public enum ErrorCode
    {
        DIVA_INVALID_BRICK_INDEX = -2,
        DIVA_ERROR_CODE = -1,
        DIVA_SUCCESS = 0
    }
}
