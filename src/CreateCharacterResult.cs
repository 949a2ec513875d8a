/*
 * Async result carrying a response code, caller state and a character UID.
 */
using Base;

public class CreateCharacterResult : IAsyncResult
{
    #region IAsyncResult

    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    #endregion IAsyncResult

    public int UID { get; set; }
}
