// The int value is the SyncTypeId stored in the sync table.
public enum NakamaTableSyncType
{
    Wallet,
    Progress,
    Achievements,
    Level,
    Purchase,
    Properties
}
