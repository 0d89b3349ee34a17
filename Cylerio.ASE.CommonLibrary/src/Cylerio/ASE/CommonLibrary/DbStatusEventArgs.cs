/*
 * Packs a DbStatus value and an error string into EventArgs for an event. Both are set once in the
 * constructor and exposed only through getter properties, so handlers cannot change what the
 * raiser passed.
 */
using System;

namespace Cylerio.ASE.CommonLibrary
{
    // define the event arguments that will accompany the event
    public class DbStatusEventArgs : EventArgs
    {
        // -- attributes ----------------------------------------------------
        private readonly DbStatus _dbStatus;
        private readonly string _errorInfo;

        // -- constructors --------------------------------------------------
        public DbStatusEventArgs(DbStatus dbStatus, string errorInfo)
        {
            _dbStatus = dbStatus;
            // The error text is stored exactly as passed, null included, and nothing checks that
            // it fits the status.
            _errorInfo = errorInfo;
        }

        // -- properties ----------------------------------------------------
        public string ErrorInfo
        {
            get { return _errorInfo; }
        }

        public DbStatus DbStatus
        {
            get { return _dbStatus; }
        }
    }
}
