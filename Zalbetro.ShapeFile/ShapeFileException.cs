using System;

namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a ShapeFile Exception.
    /// </summary>
    public class ShapeFileException : Exception
    {
        /// <summary>
        /// Creates an instance with the given exception message.
        /// </summary>
        /// <param name="msg">The given error message.</param>
        public ShapeFileException(string msg)
            : base(msg) {
        }
    }
}
