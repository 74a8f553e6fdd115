/*
 * Holds a session id and a settable string-to-string property map.
 */
using System.Collections.Generic;
namespace  JALNEDOR
{
    public class SessionInfo
	{
        public string Id { get; set; }

        public IDictionary<string, string> Properties { get; set; }
	}
}
