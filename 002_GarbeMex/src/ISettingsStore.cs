using System;
using System.Runtime.CompilerServices;

#nullable disable
public interface ISettingsStore
{
  LocalMediaInfo GetGroup();

  [SpecialName]
  string GetName();

  [SpecialName]
  void SetName(string name);

  [SpecialName]
  string GetValue();

  [SpecialName]
  void SetValue(string value);

  [SpecialName]
  double GetScale();

  [SpecialName]
  void SetScale(double scale);

  [SpecialName]
  long GetCount();

  [SpecialName]
  void SetCount(long count);

  [SpecialName]
  string GetTitle();

  [SpecialName]
  void SetTitle(string title);

  [SpecialName]
  string GetAuthor();

  [SpecialName]
  void SetAuthor(string author);

  [SpecialName]
  string GetPath();

  [SpecialName]
  void SetPath(string path);

  [SpecialName]
  DateTime GetCreated();

  [SpecialName]
  void SetCreated(DateTime created);

  [SpecialName]
  bool IsEnabled();

  [SpecialName]
  void SetEnabled(bool enabled);
}
