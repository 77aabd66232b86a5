using System;

namespace LANNOLOR.Solutions.GISManager.Common
{
    /// <summary>
    /// Indicates when an Out of Memory situation occurs with Raster Data 
    /// </summary>
    public class RasterOutOfMemoryException : ApplicationException
    {
        /// <summary>
        /// Message is overridden to return this field, so the parameterless constructor still
        /// reports the resource text.
        /// </summary>
        private string _customMessage;

        /// <summary>
        /// Initializes a new instance of the RasterOutOfMemoryException class.
        /// </summary>
        public RasterOutOfMemoryException()
        {
            // Reads the resource text in the current UI culture, or Culture when it is set, at
            // construction time.
            _customMessage = GISManager_Common.Error_RasterOutOfMemory;
        }

        /// <summary>
        /// Initializes a new instance of the RasterOutOfMemoryException class - with customized Message.
        /// </summary>
        public RasterOutOfMemoryException(string errormessage) : base(errormessage)
        {
            _customMessage = errormessage;
        }

        /// <summary>
        /// Readonly property for getting the custom message.
        /// </summary>
        public override string Message
        {
            get { return _customMessage; }
        }
    }
}
