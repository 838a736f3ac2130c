/*
 * Two multi-select models, DataSet and Sql, with the values 0 and 1.
 */
namespace SolreNo.UI.Controls
{
    public enum MultiSelectModel
    {
        DataSet,
        Sql
    }
}
