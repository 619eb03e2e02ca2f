/*
 * Disposable scope marker behind Traced.Block: construction logs Enter and deepens the current
 * thread's indent, and Dispose restores the indent and logs Exit.
 */
using System;
using Lorsalia.Utilities;

namespace Lorsalia.Utilities.Generic
{
    internal class TracedSectionHelper : IDisposable
    {
        private string m_Message;

        internal TracedSectionHelper(string message)
        {
            m_Message = message;
            // Enter is logged before the increment and Exit after the decrement, so both lines
            // share the caller's indent.
            Traced.Message("Enter " + m_Message);
            Traced.tls_TraceLevel++;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Traced.tls_TraceLevel--;
                Traced.Message("Exit " + m_Message);
            }
        }
        #endregion
    }

}
