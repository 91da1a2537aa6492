/*
 * Builds an empty DataTable schema named dtlBatchSize, with a name, an integer batch size and a
 * boolean lock flag.
 */
using System.Data;

    #region CommonExtensions


    #endregion

    #region FormExtensions
    #endregion

    #region BusinessLogicExtensions
    #endregion

    #region Batch Input
    
#region Table definition
/// <summary>
/// Each call returns a new table with columns but no rows. Columns are added in the order name,
/// batch_size, lock_batch_size, which fixes their ordinal positions.
/// </summary>
internal sealed class BatchSizeTableDefinition: Agresso.Interface.CommonExtension.Data.TableDefinition{public static DataTable CreateDataTable(){DataTable result=null;using(var table=new DataTable()){table.TableName="dtlBatchSize";table.Columns.Add("name",typeof(string));table.Columns.Add("batch_size",typeof(int));table.Columns.Add("lock_batch_size",typeof(bool));result=table;}return result;}}
#endregion
    
    #region Field definition
    #endregion

    #region Mapping definition
    #endregion

    #region Helper objects
    #endregion

    #region Helper methods
    #endregion

    #region Mapping methods
    #endregion

    #endregion
