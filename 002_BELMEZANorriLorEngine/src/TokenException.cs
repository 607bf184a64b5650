/*
 * Custom exception with the four standard constructors, including the protected one that
 * [Serializable] needs to restore instances; it adds no fields.
 */
using System;

namespace BELMEZA.NorriLor.Engine
{
    [Serializable]
    public class TokenException : Exception
    {
        public TokenException() { }
        public TokenException(string message) : base(message) { }
        public TokenException(string message, Exception inner) : base(message, inner) { }
        protected TokenException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
