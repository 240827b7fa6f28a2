/*
 * Exception for a missing network connection, with the fixed message "no internet".
 */
using System;

namespace FarmManagement.Core.Exceptions
{
    public class NoInternetException : Exception
    {
        public NoInternetException() : base("no internet") { }
    }
}
