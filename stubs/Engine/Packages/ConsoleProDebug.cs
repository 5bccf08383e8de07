// Stand-in for Editor Console Pro's ConsoleProDebug: LogToFilter logs the line with its filter name.
using UnityEngine;

public static class ConsoleProDebug
{
    public static void LogToFilter(string log, string filter) => Debug.Log($"[{filter}] {log}");
}
