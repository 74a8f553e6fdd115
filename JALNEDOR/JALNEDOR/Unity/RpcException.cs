/*
 * An exception that carries an integer error code. Its message reads "Error: {error} Message:
 * {message}", and it can wrap an inner exception.
 */
using System;

namespace JALNEDOR.Unity
{
    [Serializable]
    public class RpcException : Exception
    {
        public int Error { get; }

        public RpcException(int error, string message) : base($"Error: {error} Message: {message}")
        {
            this.Error = error;
        }


        public RpcException(int error, string message, Exception e) : base($"Error: {error} Message: {message}", e)
        {
            this.Error = error;
        }
    }
}
