using System;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
    /// <summary>
    /// Exception liée au contrôle de fichier RSF
    /// </summary>
    public class ControlRSFException : Exception
    {
        /// <summary>
        /// The message is empty; this exists for code that needs a parameterless constructor.
        /// </summary>
        public ControlRSFException()
        {
        }

        public ControlRSFException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The inner exception keeps the underlying cause.
        /// </summary>
        public ControlRSFException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
