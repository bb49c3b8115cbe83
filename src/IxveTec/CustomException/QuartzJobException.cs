/*
 * Defines an exception for scheduling errors that carries an optional numeric code, a type label
 * and a wrapped exception alongside its own message text.
 */
using System;

namespace IxveTec.CustomException
{
    [Serializable]
    public class QuartzJobException : Exception
    {
        /// <summary>
        /// 异常代码
        /// </summary>
        public int? ErrorCode { get; }

        /// <summary>
        /// 异常类型
        /// </summary>
        public string ErrorType { get; }

        /// <summary>
        /// 异常详情
        /// </summary>
        public Exception BaseException { get; }

        private string _message;

        /// <summary>
        /// Returns the text passed to the constructor, because the base constructor receives no
        /// message and so this override is what callers see.
        /// </summary>
        public override string Message
        {
            get
            {
                return _message;
            }
        }
        /// <summary>
        /// Calls base() with no arguments, so InnerException stays null and the wrapped exception
        /// can be reached only through BaseException.
        /// </summary>
        public QuartzJobException(string message, string errorType = "", int? errorCode = null,
            Exception innerException = null) : base()
        {
            ErrorCode = errorCode;
            ErrorType = errorType;
            BaseException = innerException;
            _message = message;
        }



        public override string ToString()
        {
            return base.ToString();
        }
    }
}
