/*
 * Stores a thread Guid and a request string per instance, plus one static flag shared by every
 * instance; the base Dispose(bool) is empty, so Dispose here only suppresses finalization.
 */
using System;

namespace threadHelper
{

    public class ThreadHelper : IDisposable
    {
        /// <summary>
        /// Static, so setting IsWorkThread through any instance or thread changes it for all of
        /// them.
        /// </summary>
        static private bool _isWorkThread = false;

        private Guid _guidThread;
        private string _requestValue;

        public ThreadHelper(Guid guidThread, string requestValue)
        {
            this._guidThread = guidThread;
            this._requestValue = requestValue;
        }

        

        public static bool IsWorkThread
        {
            get { return ThreadHelper._isWorkThread; }
            set { ThreadHelper._isWorkThread = value; }
        }

        #region IDisposable 成员

        protected virtual void Dispose(bool DisposingProtected)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
