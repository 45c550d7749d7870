namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// Specifies how Dates are converted to when using the <see cref="IsoDateTimeConverter"/>.
    /// </summary>
    public enum JsonDateTimeSerializationMode
    {
        /// <summary>
        /// Dates are written as local dates.
        /// </summary>
        Local,
        /// <summary>
        /// Dates are written as UTC dates.
        /// </summary>
        Utc,
        /// <summary>
        /// Dates are written as dates without timezone specifier.
        /// </summary>
        Unspecified,
        /// <summary>
        /// Dates are written as their original value.
        /// </summary>
        RoundtripKind
    }
}
