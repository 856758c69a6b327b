/*
 * Names two kinds of data source, with fixed values 0 and 1.
 */
namespace ZenneVan
{
    public enum DataSourceType
    {
        MDBClass = 0,
        SQLExpression = 1
    }

}
