using System;

public class ItemRecord {
    public string Name;

    public int Level;

    public int Index;

    public int Priority;

    public ItemRecord() {
    }
}
