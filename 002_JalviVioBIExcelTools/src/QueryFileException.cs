/*
 * Defines an ApplicationException subtype with no state of its own; each constructor passes its
 * arguments straight to the base class.
 */
namespace JalviVio.BIExcelTools

{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class QueryFileException : ApplicationException
    {
        public QueryFileException()
        {
        }

        public QueryFileException(string message) : base(message)
        {
        }

        public QueryFileException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores an instance from serialized data, alongside the [Serializable] attribute.
        /// </summary>
        protected QueryFileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
