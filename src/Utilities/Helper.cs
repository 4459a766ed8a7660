namespace TorsaNor.Utilities
{
    /// <summary>
    /// The outcome of the last request that CommonAPIService made: callers read it right after
    /// awaiting their service, before another request overwrites it.
    /// </summary>
    public static class Helper
    {
        public static bool IsStatusCode { get; set; }

        /// <summary>
        /// The body of the last refused request, shown to the user as it is.
        /// </summary>
        public static string ErrorMessage { get; set; }
    }
}
