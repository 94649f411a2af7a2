// Stand-in of the NativeShare plug-in (the phone's share sheet): it prints what it would hand over.
using System;
using System.Collections.Generic;

public class NativeShare
{
    readonly List<string> files = new List<string>();
    string subject = string.Empty;
    string text = string.Empty;

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        Console.WriteLine("Share: files " + string.Join(", ", files));
        Console.WriteLine("Share: subject " + subject);
        Console.WriteLine("Share: text " + text);
    }
}
