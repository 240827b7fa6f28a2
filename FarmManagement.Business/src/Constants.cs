/*
 * Holds the application's fixed publish date as one shared read-only value.
 */
using System;

namespace FarmManagement.Business
{
    public static class Constants
    {
        public static DateTime AppPublishDate { get; } = new DateTime(2023, 01, 01);
    }
}
