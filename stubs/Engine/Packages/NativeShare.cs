// Stand-in for NativeShare (yasirkula): no share sheet here, Share() logs subject, text and file.
using UnityEngine;

public class NativeShare
{
    string file, subject, text;
    public NativeShare AddFile(string filePath, string mime = null) { file = filePath; return this; }
    public NativeShare SetSubject(string subject) { this.subject = subject; return this; }
    public NativeShare SetText(string text) { this.text = text; return this; }
    public void Share() => Debug.Log($"NativeShare: '{subject}' '{text}' {file}");
}
