/*
 * Declares a serializable exception type whose constructors forward the message, inner exception
 * or serialization data unchanged to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrazo.Filtros
{
    [Serializable]
    public class CondicionException : Exception
    {
        public CondicionException()
        {
        }

        public CondicionException( string p_mensaje ) : base( p_mensaje )
        {
        }

        public CondicionException( string p_mensaje, Exception p_anidada ) : base( p_mensaje, p_anidada )
        {
        }

        /// <summary>
        /// Used when the exception is deserialized from SerializationInfo.
        /// </summary>
        protected CondicionException( SerializationInfo p_info, StreamingContext p_contexto ) : base( p_info, p_contexto )
        {
        }
    }
}
