/*
 * Stores one error with its inner exception and the user's role flags as a synchronizable record.
 */
namespace FarmManagement.Models
{
    public class ErrorLog : CanBeSyncronized
    {
        public string VersionId { get; set; }
        public string Message { get; set; } = "Error";
        public string StackTrace { get; set; }
        public string InnerMessage { get; set; }
        public string InnerStackTrace { get; set; }
        public string Time { get; set; }
        public string User { get; set; }
        public bool? IsFieldManager { get; set; }
        public bool? IsAdmin { get; set; }
        public bool? IsPickerTeamLeader { get; set; }
        public bool? IsHr { get; set; }
        public bool? IsWarehouseManager { get; set; }

        /// <summary>
        /// Fills only exception data and local time; VersionId, User and the role flags stay null
        /// for the caller. A null exception throws when Message is read.
        /// </summary>
        public static ErrorLog Build(Exception exception)
        {
            return new ErrorLog()
            {
                Message = exception.Message,
                StackTrace = exception.StackTrace,
                InnerMessage = exception.InnerException?.Message,
                InnerStackTrace = exception.InnerException?.StackTrace,
                Time = DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss")
            };
        }
    }
}
