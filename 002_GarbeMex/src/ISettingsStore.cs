using System;

#nullable disable
public interface ISettingsStore
{
  LocalMediaInfo GetGroup();

  string GetName();

  void SetName(string name);

  string GetValue();

  void SetValue(string value);

  double GetScale();

  void SetScale(double scale);

  long GetCount();

  void SetCount(long count);

  string GetTitle();

  void SetTitle(string title);

  string GetAuthor();

  void SetAuthor(string author);

  string GetPath();

  void SetPath(string path);

  DateTime GetCreated();

  void SetCreated(DateTime created);

  bool IsEnabled();

  void SetEnabled(bool enabled);
}
