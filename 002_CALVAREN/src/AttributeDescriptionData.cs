/*
 * Reads and writes rows of the agldescription table, keyed by attribute id, client, dimension
 * value and language. DescriptionExists counts the matching rows so a caller can choose between
 * UpdateDescription, which rewrites the description of every matching row, and Insert, which adds
 * a row. Insert does not check for an existing row itself. All three build parameterised SQL and
 * run it through DatabaseContext.Current.
 */
using System.Linq;
using Agresso.Foundation;

internal sealed class AttributeDescriptionData
{
    public static bool DescriptionExists(string attrId, string dimValue, string language, string client)
    {
        // ReadValue stores the COUNT(*) result here; a count of 1 or 2 both give true.
        var validation = 0;
        var sql = new Sql();
        sql.Append("SELECT COUNT(*) FROM agldescription WHERE attribute_id = @attrId AND client = @client AND dim_value = @dim_value AND language = @language ");
        sql.SetParameter("attrId", attrId);
        sql.SetParameter("client", client);
        sql.SetParameter("dim_value", dimValue);
        sql.SetParameter("language", language);
        DatabaseContext.Current.ReadValue(sql, out validation);
        return validation > 0;
    } 

    public static void UpdateDescription(string attrId, string dimValue, string language, string newDescription, string client)
    {
        ISql sql = new Sql();
        // When no row matches the four keys, this update changes nothing.
        sql.Append("UPDATE agldescription SET description = @description WHERE attribute_id = @attrId AND client = @client AND dim_value = @dim_value AND language = @language ");
        sql.SetParameter("description", newDescription);
        sql.SetParameter("attrId", attrId);
        sql.SetParameter("client", client);
        sql.SetParameter("dim_value", dimValue);
        sql.SetParameter("language", language);
        DatabaseContext.Current.Execute(sql);
    }     
    
    public static void Insert(string attrId, string dimValue, string language, string newDescription, string client)
    {
        ISql sql = new Sql();
        sql.Append("INSERT INTO agldescription (attribute_id, client, description, dim_value, language) VALUES (@attrId,@client,@description,@dim_value,@language)");
        sql.SetParameter("description", newDescription);
        sql.SetParameter("attrId", attrId);
        sql.SetParameter("client", client);
        sql.SetParameter("dim_value", dimValue);
        sql.SetParameter("language", language);
        DatabaseContext.Current.Execute(sql);
    }        
}     
