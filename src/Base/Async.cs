/*
 * Shared types for asynchronous calls: IAsyncResult and AsyncResult carry a response code plus the
 * caller's state object, and AsyncRequest carries a progress value and a done flag.
 */
namespace Base
{
    //异步结果
    public interface IAsyncResult
    {
        int ResponseCode { get; set; }
        object AsyncState { get; set; }
    }

    public class AsyncResult : IAsyncResult
    {
        public int ResponseCode { get; set; }
        public object AsyncState { get; set; }
    }

    //异步请求的进度
    public class AsyncRequest
    {
        public float Progress { get; set; }
        public bool IsDone { get; set; }
    }
}
