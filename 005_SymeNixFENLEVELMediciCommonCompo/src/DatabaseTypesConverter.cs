/*
 * Translates database type names given as strings into SqlDbType, OracleType or CLR Type values,
 * for places where column types are known only by name. The SQL Server and CLR lookups compare the
 * exact string, so only lowercase SQL Server names and uppercase Oracle names match; the Oracle
 * lookup upper-cases and trims first. Unknown names fall back instead of throwing: to VarChar for
 * both database enums and to object for the CLR type. The public CLR overload delegates to the
 * private one and then optionally wraps value types in Nullable<T>.
 */
using System;
using System.Data.SqlTypes;
using System.Data.OracleClient;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    public static class DatabaseTypesConverter
    {
        /// <summary>
        /// Matches SQL Server names case-sensitively, so "INT", "int " and null all miss every case
        /// and get the VarChar default.
        /// </summary>
        public static System.Data.SqlDbType GetSqlDbTypeFromDbString(string databaseType)
        {
            switch (databaseType)
            {
                case "bigint":
                    return System.Data.SqlDbType.BigInt;
                    break;
                // binary is sent as VarBinary rather than as the fixed-length Binary member.
                case "binary":
                    return System.Data.SqlDbType.VarBinary;
                    break;
                case "bit":
                    return System.Data.SqlDbType.Bit;
                    break;
                case "char":
                    return System.Data.SqlDbType.Char;
                    break;
                case "date":
                    return System.Data.SqlDbType.Date;
                    break;
                case "datetime":
                    return System.Data.SqlDbType.DateTime;
                    break;
                case "datetime2":
                    return System.Data.SqlDbType.DateTime2;
                    break;
                case "datetimeoffset":
                    return System.Data.SqlDbType.DateTimeOffset;
                    break;
                case "decimal":
                    return System.Data.SqlDbType.Decimal;
                    break;
                case "float":
                    return System.Data.SqlDbType.Float;
                    break;
                // image maps to the fixed-length Binary member, the reverse of what the binary
                // case above does.
                case "image":
                    return System.Data.SqlDbType.Binary;
                    break;
                case "int":
                    return System.Data.SqlDbType.Int;
                    break;
                case "money":
                    return System.Data.SqlDbType.Money;
                    break;
                case "nchar":
                    return System.Data.SqlDbType.NChar;
                    break;
                case "ntext":
                    return System.Data.SqlDbType.NText;
                    break;
                // numeric and decimal share SqlDbType.Decimal.
                case "numeric":
                    return System.Data.SqlDbType.Decimal;
                    break;
                case "nvarchar":
                    return System.Data.SqlDbType.NVarChar;
                    break;
                case "real":
                    return System.Data.SqlDbType.Real;
                    break;
                // rowversion and timestamp both map to Timestamp.
                case "rowversion":
                    return System.Data.SqlDbType.Timestamp;
                    break;
                // smalldatetime is sent as DateTime, the same member used for datetime.
                case "smalldatetime":
                    return System.Data.SqlDbType.DateTime;
                    break;
                case "smallint":
                    return System.Data.SqlDbType.SmallInt;
                    break;
                case "smallmoney":
                    return System.Data.SqlDbType.SmallMoney;
                    break;
                case "sql_variant":
                    return System.Data.SqlDbType.Variant;
                    break;
                case "text":
                    return System.Data.SqlDbType.Text;
                    break;
                case "time":
                    return System.Data.SqlDbType.Time;
                    break;
                case "timestamp":
                    return System.Data.SqlDbType.Timestamp;
                    break;
                case "tinyint":
                    return System.Data.SqlDbType.TinyInt;
                    break;
                case "uniqueidentifier":
                    return System.Data.SqlDbType.UniqueIdentifier;
                    break;
                case "varbinary":
                    return System.Data.SqlDbType.VarBinary;
                    break;
                case "varchar":
                    return System.Data.SqlDbType.VarChar;
                    break;
                case "xml":
                  return System.Data.SqlDbType.Xml;
                  break;
                // Any unrecognized name becomes VarChar rather than raising an error.
                default:
                  return System.Data.SqlDbType.VarChar;
                  break;
            }  
        }  

        /// <summary>
        ///     Mappatura enum generiche -> OracleType. Inserire qui le conversioni ulteriori se necessario.
        /// </summary>
        /// <param name="databaseType">Tipo di database da convertire</param> 
        public static OracleType GetOracleDbTypeDbString(string databaseType)
        {
            // Null is handled here because the ToUpper call below would throw on it; it gets
            // VarChar, like the default.
            if (databaseType == null)
            {
                return OracleType.VarChar;
            }

            // Upper-casing and trimming make " number " and "Number" both hit the NUMBER case;
            // multi-word names such as LONG RAW still need single spaces between words.
            switch (databaseType.ToUpper().Trim())
            {
                //int
                case "INT":
                    // INT maps to Int32, while INTEGER below maps to the general Number type.
                    return OracleType.Int32;
                    break;
                case "BFILE":
                    return OracleType.BFile;
                    break;
                case "BLOB":
                    return OracleType.Blob;
                    break;
                case "CHAR":
                    return OracleType.Char;
                    break;
                case "CLOB":
                    return OracleType.Clob;
                    break;
                // The SQL Server style names DATETIME and SMALLDATETIME are accepted alongside
                // DATE, and all three map to DateTime.
                case "DATE":
                case "DATETIME":
                case "SMALLDATETIME":
                    return OracleType.DateTime;
                    break;
                case "FLOAT":
                    return OracleType.Float;
                    break;
                // INTEGER, UNSIGNED INTEGER, NUMBER and BIT all map to Number.
                case "INTEGER":
                    return OracleType.Number;
                    break;
                case "INTERVAL YEAR TO MONTH":
                    return OracleType.IntervalYearToMonth;
                    break;
                case "INTERVAL DAY TO SECOND":
                    return OracleType.IntervalDayToSecond;
                    break;
                // LONG is Oracle's long character type, so it maps to LongVarChar; the CLR lookup
                // below maps the same name to Int64 instead.
                case "LONG":
                    return OracleType.LongVarChar;
                    break;
                case "LONG RAW":
                    return OracleType.LongRaw;
                    break;
                case "NCHAR":
                    return OracleType.NChar;
                    break;
                case "NCLOB":
                    return OracleType.NClob;
                    break;
                case "NUMBER":
                    return OracleType.Number;
                    break;
                case "NVARCHAR2":
                    return OracleType.NVarChar;
                    break;
                case "RAW":
                    return OracleType.Raw;
                    break;
                // REF CURSOR maps to Cursor, the type used for parameters that return a result
                // set.
                case "REF CURSOR":
                    return OracleType.Cursor;
                    break;
                case "ROWID":
                    return OracleType.RowId;
                    break;
                case "TIMESTAMP":
                    return OracleType.Timestamp;
                    break;
                case "TIMESTAMP WITH LOCAL TIME ZONE":
                    return OracleType.TimestampLocal;
                    break;
                case "TIMESTAMP WITH TIME ZONE":
                    return OracleType.TimestampWithTZ;
                    break;
                case "UNSIGNED INTEGER":
                    return OracleType.Number;
                    break;
                case "VARCHAR2":
                    return OracleType.VarChar;
                    break;
                case "BIT":
                    // BIT has no dedicated Oracle type here and is carried as Number.
                    return OracleType.Number;
                    break;
                default:
                    // Unknown names default to VarChar, the same result as a null argument.
                    return OracleType.VarChar;
                    break;
            }
        }

          /// <summary>
          ///     Mappatura enum generiche -> typeof. Inserire qui le conversioni ulteriori se necessario.
          /// </summary>
          /// <param name="databaseType">Tipo di database da convertire</param>  
          /// <param name="nullable">True per componenti nullable</param> 
          public static System.Type GetClrTypeFromDbString(string databaseType, bool nullable)
          {
              // Resolves the base type first; unknown names give object, which is a reference type
              // and so is returned unwrapped.
              var type = GetClrTypeFromDbString(databaseType);

              // Reference types, and types that are already Nullable<T>, count as nullable and are
              // returned unchanged.
              var isNullable = (!type.IsValueType) || (Nullable.GetUnderlyingType(type) != null);

              // Only value types are wrapped when nullable is requested: ("int", true) gives
              // Nullable<Int32>, ("int", false) gives Int32, and ("varchar", true) stays String
              // because strings already accept null.
              if (nullable && !isNullable)
              {
                  return typeof(Nullable<>).MakeGenericType(type);
              }

              return type;
          }

          /// <summary>
          ///     Mappatura enum generiche -> typeof. Inserire qui le conversioni ulteriori se necessario.
          /// </summary> 
          private static System.Type GetClrTypeFromDbString(string databaseType)
          {
              // Lowercase cases follow SQL Server names and uppercase cases follow Oracle names;
              // matching is exact, so "Int" or null falls to object.
              switch (databaseType)
              {
                  case "bigint":
                      return typeof(Int64);
                      break;
                  case "binary":
                      // binary, image, rowversion, timestamp and varbinary all map to Byte[].
                      return typeof(Byte[]);
                      break;
                  case "bit":
                      return typeof(Boolean);
                      break;
                  case "char":
                      // char is read as String, not as a char array.
                      return typeof(String);
                      break;
                  case "":
                      return typeof(Char[]);
                      break;
                  case "date":
                      return typeof(DateTime);
                      break;
                  case "datetime":
                      return typeof(DateTime);
                      break;
                  case "datetime2":
                      return typeof(DateTime);
                      break;
                  case "datetimeoffset":
                      return typeof(DateTimeOffset);
                      break;
                  case "decimal":
                      // decimal, money, numeric and smallmoney all map to Decimal.
                      return typeof(Decimal);
                      break;
                  case "float":
                      // Lowercase float maps to Double, while uppercase FLOAT further down maps to
                      // Decimal.
                      return typeof(Double);
                      break;
                  case "image":
                      return typeof(Byte[]);
                      break;
                  case "int":
                      return typeof(Int32);
                      break;
                  case "money":
                      return typeof(Decimal);
                      break;
                  case "nchar":
                      return typeof(String);
                      break;
                  case "ntext":
                      return typeof(String);
                      break;
                  case "numeric":
                      return typeof(Decimal);
                      break;
                  case "nvarchar":
                      return typeof(String);
                      break;
                  case "real":
                      // real maps to Single, the 4-byte floating type.
                      return typeof(Single);
                      break;
                  case "rowversion":
                      return typeof(Byte[]);
                      break;
                  case "smalldatetime":
                      return typeof(DateTime);
                      break;
                  case "smallint":
                      return typeof(Int16);
                      break;
                  case "smallmoney":
                      return typeof(Decimal);
                      break;
                  case "sql_variant":
                      // sql_variant gives object, the same as the default case.
                      return typeof(Object);
                      break;
                  case "text":
                      return typeof(String);
                      break;
                  case "time":
                      // time maps to TimeSpan, not DateTime.
                      return typeof(TimeSpan);
                      break;
                  case "timestamp":
                      return typeof(Byte[]);
                      break;
                  case "tinyint":
                      return typeof(Byte);
                      break;
                  case "uniqueidentifier":
                      return typeof(Guid);
                      break;
                  case "varbinary":
                      return typeof(Byte[]);
                      break;
                  case "varchar":
                      return typeof(String);
                      break;
                  case "xml":
                      return typeof(String);
                      break;
                  // The uppercase Oracle names start here, and a name can map differently from its
                  // lowercase SQL Server form.
                  case "BFILE":
                      return typeof(Byte[]);
                      break;
                  case "BLOB":
                      return typeof(Byte[]);
                      break;
                  case "CHAR":
                      return typeof(String);
                      break;
                  case "CLOB":
                      return typeof(String);
                      break;
                  case "DATE":
                      // DATE carries a time part in Oracle, so it maps to DateTime, the same as
                      // the lowercase date case.
                      return typeof(DateTime);
                      break;
                  case "FLOAT":
                      // FLOAT maps to Decimal, unlike the lowercase float case.
                      return typeof(Decimal);
                      break;
                  case "INTEGER":
                      return typeof(Int32);
                      break;
                  case "INTERVAL YEAR TO MONTH":
                      // INTERVAL YEAR TO MONTH maps to Int32, while INTERVAL DAY TO SECOND below
                      // maps to TimeSpan.
                      return typeof(Int32);
                      break;
                  case "INTERVAL DAY TO SECOND":
                      return typeof(TimeSpan);
                      break;
                  case "LONG":
                      // LONG maps to Int64 here, while the Oracle lookup above gives LongVarChar.
                      return typeof(Int64);
                      break;
                  case "LONG RAW":
                      return typeof(Byte[]);
                      break;
                  case "NCHAR":
                      return typeof(String);
                      break;
                  case "NCLOB":
                      return typeof(String);
                      break;
                  case "NUMBER":
                      // NUMBER maps to Int32 here, while the Oracle lookup gives Number.
                      return typeof(Int32);
                      break;
                  case "NVARCHAR2":
                      return typeof(String);
                      break;
                  case "RAW":
                      return typeof(Byte[]);
                      break;
                  case "ROWID":
                      // ROWID is read as String.
                      return typeof(String);
                      break;
                  case "TIMESTAMP":
                      // All three timestamp variants map to DateTime, with or without a time zone.
                      return typeof(DateTime);
                      break;
                  case "TIMESTAMP WITH LOCAL TIME ZONE":
                      return typeof(DateTime);
                      break;
                  case "TIMESTAMP WITH TIME ZONE":
                      return typeof(DateTime);
                      break;
                  case "UNSIGNED INTEGER":
                      // UNSIGNED INTEGER is the only name that maps to an unsigned CLR type,
                      // UInt32.
                      return typeof(UInt32);
                      break;
                  case "VARCHAR2":
                      return typeof(String);
                      break;
                  default:
                      // Any other name, including null and names in a different case, gives
                      // object.
                      return typeof (object);
                      break;
              }
          }
    }
}
