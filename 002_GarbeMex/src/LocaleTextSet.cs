using System.Drawing;
using System.IO;
using WUL.Ctrls;

public class LocaleTextSet {
    public string Name;

    public string Description;

    public string Url;

    public string Path;

    public string Extension;

    public string Icon;

    public string Code;

    public string Label;

    public string Tag;

    public LocaleTextSet() {
    }
}
