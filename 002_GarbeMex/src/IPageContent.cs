using System.Drawing;
using System.Runtime.CompilerServices;

#nullable disable
public interface IPageContent
{
  [SpecialName]
  ISettingsStore GetTitle();

  void SetImage(Bitmap image);

  void SetTitle(string title);
}
