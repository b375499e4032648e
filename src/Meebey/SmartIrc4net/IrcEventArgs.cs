/*
 * Event arguments wrapping one IrcMessageData, which only code in the same assembly can construct.
 */
using System;

namespace Meebey.SmartIrc4net {
    public class IrcEventArgs : EventArgs {
	    private readonly IrcMessageData _Data;
	    
		internal IrcEventArgs(IrcMessageData data) {
			_Data = data;
		}
		
		public IrcMessageData Data {
			get {
				return _Data; 
			}
		}
	}
}
