/*
 * SQLite has no date type: the message-recording tables keep their times as TEXT. This handler
 * writes a DateTimeOffset to a SQLite parameter as round-trip UTC text, so the values compare and
 * sort in time order and read back the same in any culture, and reads such text back. Other
 * providers get the value as it is.
 */
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using Dapper;

namespace Aldator.Sql.PersistenceProviders.Provider
{
    internal sealed class SqliteDateTimeOffsetHandler : SqlMapper.TypeHandler<DateTimeOffset>
    {
        public override void SetValue(IDbDataParameter parameter, DateTimeOffset value)
        {
            if (parameter is SQLiteParameter)
            {
                parameter.DbType = DbType.String;
                parameter.Value = value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
            }
            else
            {
                parameter.DbType = DbType.DateTimeOffset;
                parameter.Value = value;
            }
        }

        public override DateTimeOffset Parse(object value)
        {
            return value switch
            {
                string text => DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                DateTime dateTime => new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)),
                _ => (DateTimeOffset)value
            };
        }
    }
}
