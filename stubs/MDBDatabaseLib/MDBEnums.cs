// Stand-in for the COM type library Interop.MDBDatabaseLib, reading metadata from SQLite tables:
// the enums that ZenneVan's MDBDataProvider compares with.

namespace Interop.MDBDatabaseLib
{
    public enum EDBType
    {
        dbtMDB2000,
        dbtMSSQLEx
    }

    // The metadata table [$$MDBColumns] names the type without the prefix ('Integer', 'Float', ...).
    public enum EMDBColumnMetaPropertyDataType
    {
        mpdtInteger,
        mpdtFloat,
        mpdtText,
        mpdtMemo,
        mpdtDate,
        mpdtTime,
        mpdtDateTime,
        mpdtDocument,
        mpdtGeoPosition
    }

    // The metadata table [$$MDBColumns] names the kind without the prefix ('None', 'Constant', ...).
    public enum EMDBColumnDefaultValueType
    {
        dvtNone,
        dvtConstant,
        dvtExpression,
        dvtSequence
    }
}
