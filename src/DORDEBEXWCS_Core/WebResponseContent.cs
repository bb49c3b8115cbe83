/*
 * Result envelope. Instance returns a new object on each access. OK and Error set fields on that
 * object and return it for chaining, and Error leaves Data untouched.
 */
namespace DORDEBEXWCS_Core
{
    /// <summary>
    /// 统一返回结果
    /// </summary>
    public class WebResponseContent
    {
        public bool Status { get; set; }

        public string Message { get; set; }

        public object Data { get; set; }

        public static WebResponseContent Instance => new WebResponseContent();

        public WebResponseContent OK(string message = null, object data = null)
        {
            Status = true;
            Message = message;
            Data = data;
            return this;
        }

        public WebResponseContent Error(string message = null)
        {
            Status = false;
            Message = message;
            return this;
        }
    }
}
