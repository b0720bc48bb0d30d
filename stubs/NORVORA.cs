// Stand-in for NORVORA's helper library, which can't be had: only what the plug-in uses.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace NORVORA
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty(this DateTime value) => value == DateTime.MinValue;

        public static string SortableDateFormat(this DateTime value) => value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);

        public static DateTime LastWriteTime(this Assembly assembly) => File.GetLastWriteTime(assembly.Location);

        public static Version AssemblyVersion(this Assembly assembly) => assembly.GetName().Version;
    }
}

namespace NORVORA.J2Errors
{
    // The error that the IBS program shows the user as a message.
    public class myAppException : Exception
    {
        public myAppException(string message) : base(message) { }
    }
}
