/// <summary>
/// Mutable record for one profile category: an integer Id that FormatCatalog matches on, a Title
/// that localization may replace, and an Icon string, all filled from Profile.dat.
/// </summary>
public class ProfileCategory {
    private int id;

    private string title;

    private string icon;

    public int Id {
        get {
            return id;
        }
        set {
            id = value;
        }
    }

    public string Title {
        get {
            return title;
        }
        set {
            title = value;
        }
    }

    public string Icon {
        get {
            return icon;
        }
        set {
            icon = value;
        }
    }
}
