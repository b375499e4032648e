/*
 * Exception hierarchy for the IRC client. ConnectionException derives from SmartIrc4netException,
 * itself an ApplicationException, and three more specific types derive from ConnectionException,
 * so a handler can catch at whichever level it needs. Every type repeats the same four
 * constructors and only passes the arguments to its base.
 */
namespace Meebey.SmartIrc4net {
    [System.Serializable]
    public class SmartIrc4netException : System.ApplicationException {
        /// <summary>
        /// The parameterless, message, and message-plus-inner-exception constructors mirror those
        /// of System.Exception.
        /// </summary>
        public SmartIrc4netException() : base() {}
        public SmartIrc4netException(string message) : base(message) {}
        public SmartIrc4netException(string message, System.Exception e) : base(message, e) {}
        /// <summary>
        /// Protected serialization constructor, needed so a [Serializable] exception can be rebuilt
        /// by formatter deserialization; derived types chain to it.
        /// </summary>
        protected SmartIrc4netException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
    }
    
    
	/// <summary>
	/// Catching ConnectionException also catches the three types below.
	/// </summary>
	[System.Serializable]
	public class ConnectionException : SmartIrc4netException
	{
		public ConnectionException() : base() {}
		public ConnectionException(string message) : base(message) {}
		public ConnectionException(string message, System.Exception e) : base(message, e) {}
		protected ConnectionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Each derived type adds no members, so they differ only in type for catch clauses.
	/// </summary>
	[System.Serializable]
	public class CouldNotConnectException : ConnectionException
	{
		public CouldNotConnectException() : base() {}
		public CouldNotConnectException(string message) : base(message) {}
		public CouldNotConnectException(string message, System.Exception e) : base(message, e) {}
		protected CouldNotConnectException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}
	
	[System.Serializable]
	public class NotConnectedException : ConnectionException
	{
		public NotConnectedException() : base() {}
		public NotConnectedException(string message) : base(message) {}
		public NotConnectedException(string message, System.Exception e) : base(message, e) {}
		protected NotConnectedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}
		
	[System.Serializable]
	public class AlreadyConnectedException : ConnectionException
	{
		public AlreadyConnectedException() : base() {}
		public AlreadyConnectedException(string message) : base(message) {}
		public AlreadyConnectedException(string message, System.Exception e) : base(message, e) {}
		protected AlreadyConnectedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}
}
