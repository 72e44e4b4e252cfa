/*
 * A serializable ApplicationException subtype whose constructors only forward message, inner
 * exception or serialization data to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace JalviVio.DataNavigatorInterface {
    [Serializable]
    public class ValidateReportException : ApplicationException {
        public ValidateReportException() {
        }

        public ValidateReportException(string message) : base(message) {
        }

        public ValidateReportException(string message, Exception innerException) : base(message, innerException) {
        }

        /// <summary>
        /// Serialization constructor used when the exception is deserialized.
        /// </summary>
        protected ValidateReportException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
