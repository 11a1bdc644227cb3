// Stand-in for FullSerializer's fsResult (jacobdufault/fullserializer).
using System;

namespace FullSerializer
{
    public struct fsResult
    {
        private string _error;

        internal static readonly fsResult Success = new fsResult();

        internal static fsResult Fail(string message)
        {
            return new fsResult { _error = message };
        }

        public bool Failed => _error != null;

        /// <summary>Throws if the operation failed; returns the result otherwise.</summary>
        public fsResult AssertSuccessWithoutWarnings()
        {
            if (Failed)
            {
                throw new Exception(_error);
            }
            return this;
        }
    }
}
