/*
 * Enumerations for the database layer: filter comparison operators and their And/Or combination,
 * sort direction, database systems, file server kinds, foreign key update actions, mail encryption
 * and necessity levels. No member has an explicit value, so each enum numbers its members from
 * zero in declaration order.
 */
namespace TALDAREN.DB
{
    public enum ComparisonOperator
    {
        Equals, IsGreaterThan, IsGreaterThanOrEqual, IsSmallerThan, IsSmallerThanOrEqual, IsNotEqual
    }

    public enum DBOrderDirection
    {
        Ascending, Descending
    }

    public enum DatabaseType
    {
        MSSQLServer, MySQLServer, SQLServerCE
    }

    public enum FileServerType
    {
        FTP, WebService, Directory
    }

    public enum FilterCombinationType
    {
        And, Or
    }

    public enum ForeignKeyUpdateType
    {
        NoAction, SetNull, Update, Cascade, SetDefault
    }

    public enum MailEncryptionProtocol
    {
        None, SSL, TLS
    }

    public enum Necessity
    {
        Required, NotRequired, Optional, Recommended
    }
}
