// Stand-in for FullSerializer's fsResult (FullSerializer, not served by any registry): success, or failure with its messages.
using System;

namespace FullSerializer
{
    public struct fsResult
    {
        private readonly bool _failed;
        /// <summary>
        /// Keeps one message, where FullSerializer's fsResult keeps a list of messages that Merge
        /// and AddMessage add to.
        /// </summary>
        private readonly string _message;

        private fsResult(bool failed, string message)
        {
            _failed = failed;
            _message = message;
        }

        public static readonly fsResult Success = new fsResult(false, null);

        public static fsResult Fail(string message)
        {
            return new fsResult(true, message);
        }

        public bool Failed => _failed;

        /// <summary>This stand-in raises no warnings.</summary>
        public bool HasWarnings => false;

        public Exception AsException
        {
            get
            {
                if (!_failed)
                {
                    throw new InvalidOperationException("Only a failed result can be converted to an exception");
                }
                return new Exception(_message);
            }
        }

        public override string ToString()
        {
            return _failed ? "fsResult: failed: " + _message : "fsResult: success";
        }
    }
}
