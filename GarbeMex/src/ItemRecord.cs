/*
 * Plain public-field holder for a Name with DefaultLevel, BFrameCount and DefaultProfile values.
 */
using System;

public class ItemRecord {
    public string Name;

    public int DefaultLevel;

    public int BFrameCount;

    public int DefaultProfile;

    public ItemRecord() {
    }
}
