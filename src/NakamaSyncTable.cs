/*
 * SimpleSQL row with an auto-incremented primary key Id, plus a sync type id, key, timestamp and
 * value.
 */
using Newtonsoft.Json;

public class NakamaSyncTable
{
    [SimpleSQL.PrimaryKey, SimpleSQL.AutoIncrement]
    public int Id { get; set; }
    public int SyncTypeId { get; set; }
    public string Key { get; set; }
    public long CreatedOn { get; set; }
    public string Value { get; set; }

    
}
