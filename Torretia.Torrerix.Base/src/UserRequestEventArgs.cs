using System;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// A request a settings panel passes to its owner, e.g. to browse for a device.
    /// </summary>
    public class UserRequestEventArgs : EventArgs
    {
        private RequestType m_Request;
        private string m_sIdentifier;

        public UserRequestEventArgs(RequestType Request, string sIdentifier)
        {
            m_Request = Request;
            m_sIdentifier = sIdentifier;
        }

        public RequestType Request
        {
            get { return m_Request; }
        }

        /// <summary>
        /// Tells which panel raised the request.
        /// </summary>
        public string Identifier
        {
            get { return m_sIdentifier; }
        }
    }
}
