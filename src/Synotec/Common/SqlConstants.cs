namespace Synotec.Common
{
    /// <summary>
    /// Column types that the report SQL casts form answers to (see FormElement.SqlTypeMap).
    /// </summary>
    public static class SqlConstants
    {
        public const string sqlShortVarCharType = "nvarchar(255)";
        public const string sqlLongVarCharType = "nvarchar(max)";
        public const string sqlBooleanType = "bit";
        public const string sqlDateTimeType = "datetime";
        public const string sqlDecimalType = "decimal(38,10)";
        public const string sqlGeoType = "geography";
        public const string sqlImageType = "varbinary(max)";
    }
}
